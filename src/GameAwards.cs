/*
 * String keys naming awards. ArcadeGameData passes them with a player index to AwardManager,
 * either to unlock an award outright or to advance its progress by one call.
 */
namespace FiringRange
{
    static class GameAwards
    {
        public const string Marksman = "marksman";
        public const string SilentKiller = "silent_killer";
        public const string ShowMeTheMoney = "show_me_the_money";
        public const string GoldFarmer = "gold_farmer";
        public const string Recruit = "recruit";
        public const string Lieutenant = "lieutenant";
        public const string Captain = "captain";
        public const string Summit = "summit";
        public const string Warlord = "warlord";
        public const string CarePackage = "care_package";
        public const string Blindfire = "blindfire";
        public const string Quickdraw = "quickdraw";
        public const string Scout = "scout";
        public const string SteadyAim = "steady_aim";
        public const string ComeToDaddy = "come_to_daddy";
        public const string EachBulletCounts = "each_bullet_counts";
        public const string SoClose = "so_close";
        /// <summary>
        /// ArcadeGameData advances ObsessiveCompulsive on each reload, WarBeast on each shot,
        /// Lumberjack on each broken target and Veteran on each won round. The other keys it uses
        /// are unlocked once a condition holds.
        /// </summary>
        public const string ObsessiveCompulsive = "obsessive_compulsive";
        public const string SweatingBullets = "sweating_bullets";
        public const string ThanksForPlaying = "thanks_for_playing";
        public const string GoodTaste = "good_taste";
        public const string WarBeast = "war_beast";
        public const string Lumberjack = "lumberjack";
        public const string Veteran = "veteran";
    }
}
