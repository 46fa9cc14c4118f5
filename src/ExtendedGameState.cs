/*
 * Integer ids for game sections. ExtendedGameState.Extras is given to the ExtrasSection
 * constructor, which also moves to Settings by id. MainMenu is 0 and the others run from 10 to 21.
 */
namespace FiringRange
{
    static class ExtendedGameState
    {
        public const int MainMenu = 0;
        public const int Playing = 10;
        public const int Loading = 11;
        public const int Settings = 12;
        public const int Extras = 13;
        public const int HowToPlay = 14;
        public const int OtherGames = 15;
        public const int HighScores = 16;
        public const int Credits = 17;
        public const int Awards = 18;
        public const int Graphics = 19;
        public const int GraphicsSettings = 20;
        public const int Shop = 21;
    }
}
