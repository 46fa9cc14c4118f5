/*
 * The game's high-score manager, a lazily created singleton over a base manager that uses a
 * GameScoreOrganizer. A static flag decides whether the instance is enabled when it is built, and
 * changing that flag later also updates a live instance. SetNewScore records a local player's
 * result with the current time. Update runs a one-time step, once the default timer passes 5000,
 * that seeds invented, non-local scores in trial mode, and then always calls the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using static Quasar.Global.Timer;
using Quasar.GameUtils.XBLIG.Net;

namespace FiringRange.Scores
{
    internal class GameScoreManager : XBLIGScoreManager<GameHighscore>
    {
        private static GameScoreManager instance;
        /// <summary>
        /// Makes sure the trial-score seeding in Update happens at most once per instance.
        /// </summary>
        private bool addedScores = false;

        /// <summary>
        /// Singleton-Instance
        /// </summary>
        public static GameScoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Static field initializers run before this getter is first used, so enableP2P
                    // already holds true (or whatever was set) when the instance is built.
                    instance = new GameScoreManager(enableP2P);
                }

                return instance;
            }
        }

        /// <summary>
        /// Specialized version of the base's ScoreOrganizer
        /// </summary>
        public GameScoreOrganizer ScoreOrganizer
        {
            // The "as" cast yields null if the base organizer is not a GameScoreOrganizer. The
            // constructor always passes one.
            get { return ((base.ScoreOrganizer) as GameScoreOrganizer); }
        }

        private static bool enableP2P = true;
        /// <summary>
        /// Whether to enable or disable P2P connections
        /// </summary>
        public static bool EnableP2P
        {
            get { return GameScoreManager.enableP2P; }
            set
            {
                if (instance != null)
                {
                    // Updating the live instance keeps it in line with the flag, because the
                    // constructor only reads the flag once.
                    instance.Enabled = value;
                }
                GameScoreManager.enableP2P = value;
            }
        }

        /// <summary>
        /// Stores a new highscore.
        /// This method is used for beating records.
        /// </summary>
        /// <param name="player">PlayerIndex of the locally playing player</param>
        /// <param name="score">The achieved score</param>
        public void SetNewScore(PlayerIndex player, int level, long score)
        {
            // The score is marked local and stamped with the current time. The player's name is
            // looked up from the player index.
            base.SetNewScore(new GameHighscore(Player.GetPlayerName(player), DateTime.Now, level, score, true));
        }

        #region Disable default constructors

        protected GameScoreManager(bool enabled) : base(new GameScoreOrganizer())
        {
            base.Enabled = enableP2P;
        }

        #endregion



        /// <summary>
        /// Call Highscore manager to update the network sync & decode stuff
        /// </summary>
        public override void Update()
        {
            // Waits until the default timer is past 5000 before running. The flag is set whether
            // or not the trial branch ran, so the check is never repeated.
            if (!this.addedScores && DefaultTimer.TotalTime > 5000)
            {
                if (PlatformInterface.Instance.IsTrial)
                {
                    // Seventeen seeded entries cover levels 1 to 4, with scores rising from 5000
                    // to 550000.
                    this.AddFakeScore("Maverick", 1, 5000L);
                    this.AddFakeScore("Soap", 1, 15000L);
                    this.AddFakeScore("Marcus", 1, 25000L);
                    this.AddFakeScore("Duke", 1, 35000L);

                    this.AddFakeScore("Mason", 2, 50000L);
                    this.AddFakeScore("Reznov", 2, 75000L);
                    this.AddFakeScore("Roach", 2, 85000L);
                    this.AddFakeScore("Ramirez", 2, 100000L);

                    this.AddFakeScore("Price", 3, 150000L);
                    this.AddFakeScore("Ghost", 3, 200000L);
                    this.AddFakeScore("Deuce", 3, 250000L);
                    this.AddFakeScore("Hawkins", 3, 300000L);

                    this.AddFakeScore("Chief", 4, 350000L);
                    this.AddFakeScore("Mullins", 4, 400000L);
                    this.AddFakeScore("Santiago", 4, 450000L);
                    this.AddFakeScore("Viper", 4, 500000L);
                    this.AddFakeScore("Nomad", 4, 550000L);

                }

                this.addedScores = true;
            }

            // Base-Call
            base.Update();
        }

        private void AddFakeScore(string name, int round, long score)
        {
            var gh = new GameHighscore(name, DateTime.Now, round, score, false);
            // Seeded entries are flagged as fake and created as non-local.
            gh.IsFake = true;
            this.AddScore(gh, false);
        }
    }
}
