/*
 * Game modes; Arcade is the only one defined.
 */
namespace FiringRange.Logic.Mode
{
    enum GameMode
    {
        Arcade
    }
}
