/*
 * Stage lifecycle states; ArcadeGameData acts only on Created and Playing.
 */
namespace FiringRange.Logic.Stage
{
    public enum StageState
    {
        Created,
        Playing,
        RoundStarting,
        RoundEnded,
        Finished,
        Paused
    }
}
