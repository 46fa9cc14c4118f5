/*
 * Drives arcade play for the player in the setup on top of BaseGameData. It loads the stage, hooks
 * the stage, weapon and target manager events, and turns them into award progress, per-round
 * statistics and money. Update starts the stage once it is created and notes any zooming, while
 * the event handlers build up counters for missed shots, timed-out targets and the goal time. When
 * a round ends, the handler records stats and awards and then raises OnRoundEnded. NextRound or
 * FinishStage then banks the round score, and FinishStage also submits the total and checks
 * leaderboard awards.
 */
using System;
using System.Collections.Generic;
using FiringRange.Logic.Stage;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Stats;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Scores;

namespace FiringRange.Logic.Mode.Arcade
{
    class ArcadeGameData : BaseGameData<Stage.Stage>
    {
        /// <summary>
        /// Hides the base field with the arcade-typed object so that Setup.PlayerIndex is
        /// reachable. The constructor assigns it after passing the same object to the base
        /// constructor.
        /// </summary>
        protected new ArcadePersistentGameData persistentData;

        public event Action OnRoundEnded;

        /// <summary>
        /// Running total of banked round scores. Score does not include the current round until
        /// NextRound or FinishStage adds its RoundScore.
        /// </summary>
        SingleScoreManager scoreManager;

        public long Score { get { return scoreManager.Score; } }

        public ArcadeGameData(ArcadePersistentGameData persistentData)
            : base(persistentData, StageLoader.Instance)
        {
            this.persistentData = persistentData;

            scoreManager = new SingleScoreManager();
        }

        /// <summary>
        /// Puts a new StageParameters carrying this player's index on the shared StageLoader. This
        /// is the same loader given to the base constructor, so it holds the index when the next
        /// stage is loaded.
        /// </summary>
        public override void PrepareNextStage()
        {
            StageParameters parameters = new StageParameters();
            parameters.PlayerIndex = persistentData.Setup.PlayerIndex;
            StageLoader.Instance.StageParameters = parameters;
        }

        protected override IStage DoLoadStage()
        {
            // Handlers are attached to each newly loaded stage and to its player's weapon and
            // target manager.
            Stage.Stage stage = base.DoLoadStage() as Stage.Stage;
            stage.OnRoundEnded += stage_OnRoundEnded;
            stage.Player.Weapon.OnWeaponShoot += Weapon_OnWeaponShoot;
            stage.Player.Weapon.OnWeaponReload += Weapon_OnWeaponReload;
            stage.TargetManager.OnScoreGoalAchieved += TargetManager_OnScoreGoalAchieved;
            stage.OnShotMissed += stage_OnShotMissed;
            stage.OnTargetTimeExceeded += stage_OnTargetTimeExceeded;
            stage.OnTargetBroken += stage_OnTargetBroken;
            stage.OnTargetScore += stage_OnTargetScore;
            return stage;
        }

        void stage_OnTargetScore(Stage.Stage stage, Target target, int score, int multiplier)
        {
            // Each threshold applies to one weapon type, so one call unlocks at most one award: a
            // pistol needs a multiplier of 15, an assault rifle 20 and an SMG 10. For example, a
            // multiplier of 12 unlocks Quickdraw with the SMG but nothing with a pistol or assault
            // rifle.
            if (multiplier >= 15 && stage.Player.Weapon.WeaponType == Weapon.WeaponTypes.Pistol)
            {
                AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.SteadyAim);
            }
            if (multiplier >= 20 && stage.Player.Weapon.WeaponType == Weapon.WeaponTypes.AssaultRifle)
            {
                AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Scout);
            }
            if (multiplier >= 10 && stage.Player.Weapon.WeaponType == Weapon.WeaponTypes.SMG)
            {
                AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Quickdraw);
            }
        }

        /// <summary>
        /// Timer reading from the latest score-goal event. The round-end handler grants SoClose
        /// when a won round ends less than 2000 timer units after it.
        /// </summary>
        long goalAchievedTime = 0;
        /// <summary>
        /// Counts timed-out targets since this object was created, and nothing resets it.
        /// ComeToDaddy therefore needs zero timeouts across every round up to the won round 8.
        /// </summary>
        int totalTargetsMissed = 0;
        void stage_OnTargetTimeExceeded(Stage.Stage stage, Target target)
        {
            totalTargetsMissed++;
        }

        /// <summary>
        /// Counted since creation and never reset, like totalTargetsMissed. EachBulletCounts
        /// requires it to still be zero when round 8 is won.
        /// </summary>
        int totalMissedShots = 0;
        void stage_OnShotMissed(Stage.Stage stage)
        {
            totalMissedShots++;
        }

        /// <summary>
        /// firstTime is ignored, so each time the goal is reached the stored time moves to that
        /// latest moment.
        /// </summary>
        void TargetManager_OnScoreGoalAchieved(bool firstTime)
        {
            goalAchievedTime = Stage.Timer.TotalTime;
        }

        void Weapon_OnWeaponReload(Weapon weapon)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, GameAwards.ObsessiveCompulsive);
        }

        void stage_OnTargetBroken(Stage.Stage stage, Target target, Vector3 hitPoint, bool bullseye)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, GameAwards.Lumberjack);
        }

        void Weapon_OnWeaponShoot(Weapon weapon)
        {
            AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, GameAwards.WarBeast);
        }

        void stage_OnRoundEnded(Stage.Stage stage)
        {
            // The play time added is the timer distance from the target manager's round start to
            // now. The following calls add this round's figures to the running stats.
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PlayTime, stage.Timer.TimeSince(stage.TargetManager.RoundStartTime));
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PlayedRounds);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.TotalShots, stage.TargetManager.ShotsFired);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.TotalMisses, stage.TargetManager.ShotsMissed);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.TargetsHit, stage.TargetManager.TargetsHit);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.TargetsMissed, stage.TargetManager.TargetsMissed);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.BullseyeHits, stage.TargetManager.BullseyeHits);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.TotalReloads, stage.Player.Weapon.Reloads);
            // MaxCombo is set with this round's best combo instead of being added to.
            StatsManager.Instance.SetStatProgress(persistentData.Setup.PlayerIndex, GameStats.MaxCombo, stage.TargetManager.MaxCombo);
            // Accuracy stats receive a pair per round, targets hit and shots fired. The bullseye
            // variant pairs bullseye hits with the same shots fired.
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.Accuracy, stage.TargetManager.TargetsHit, stage.TargetManager.ShotsFired);
            StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.BullseyeAccuracy, stage.TargetManager.BullseyeHits, stage.TargetManager.ShotsFired);

            // Money grows by one per bullseye in the round, whether the round was won or lost.
            SkinManager.Instance.IncMoney(stage.TargetManager.BullseyeHits);

            // Only the equipped weapon's stat group is updated here. A weapon type outside these
            // three cases changes only the totals above.
            switch (stage.Player.Weapon.WeaponType)
            {
                case Weapon.WeaponTypes.AssaultRifle:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.AssaultRifleShots, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.AssaultRifleMisses, stage.TargetManager.ShotsMissed);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.AssaultRifleReloads, stage.Player.Weapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.AssaultRifleAccuracy, stage.TargetManager.TargetsHit, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.AssaultRifleBullseyeAccuracy, stage.TargetManager.BullseyeHits, stage.TargetManager.ShotsFired);
                    break;
                case Weapon.WeaponTypes.Pistol:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PistolShots, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PistolMisses, stage.TargetManager.ShotsMissed);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PistolReloads, stage.Player.Weapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PistolAccuracy, stage.TargetManager.TargetsHit, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.PistolBullseyeAccuracy, stage.TargetManager.BullseyeHits, stage.TargetManager.ShotsFired);
                    break;
                case Weapon.WeaponTypes.SMG:
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.SMGShots, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.SMGMisses, stage.TargetManager.ShotsMissed);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.SMGReloads, stage.Player.Weapon.Reloads);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.SMGAccuracy, stage.TargetManager.TargetsHit, stage.TargetManager.ShotsFired);
                    StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.SMGBullseyeAccuracy, stage.TargetManager.BullseyeHits, stage.TargetManager.ShotsFired);
                    break;
            }

            if (stage.TargetManager.RoundPassed)
            {
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.WonRounds);
                AwardManager.Instance.IncAwardProgress(persistentData.Setup.PlayerIndex, GameAwards.Veteran);
                // SoClose means the round was won within 2000 timer units of the score goal last
                // being reached. For example, a goal at 50000 and a check at 51500 gives 1500,
                // which unlocks it.
                if (Stage.Timer.TimeSince(goalAchievedTime) < 2000)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.SoClose);
                }
                if (stage.TargetManager.ShotsFired >= 250)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.SweatingBullets);
                }
                // Both checks read counters kept since creation, so one missed shot or one
                // timed-out target in any earlier round rules that award out.
                if (stage.TargetManager.CurrentRound == 8)
                {
                    if (totalMissedShots == 0)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.EachBulletCounts);
                    }
                    if (totalTargetsMissed == 0)
                    {
                        AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.ComeToDaddy);
                    }
                }

                // hasZoomed latches on the first zoom seen in Update and is never cleared, so
                // Blindfire needs no zoom at any point before round 2 is won.
                if (stage.TargetManager.CurrentRound == 2 && !hasZoomed)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Blindfire);
                }
                // Each rank award fires when the won round has exactly that CurrentRound value: 9
                // for Recruit, 19 for Lieutenant and 24 for Captain.
                if (stage.TargetManager.CurrentRound == 24)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Captain);
                }
                if (stage.TargetManager.CurrentRound == 19)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Lieutenant);
                }
                if (stage.TargetManager.CurrentRound == 9)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Recruit);
                }

                // Marksman uses the target manager's TargetsMissed for this round, not the
                // totalTargetsMissed field. It also needs an assault rifle and a CurrentRound
                // above 5.
                if (stage.TargetManager.CurrentRound > 5 && stage.Player.Weapon.WeaponType == Weapon.WeaponTypes.AssaultRifle && stage.TargetManager.TargetsMissed == 0)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Marksman);
                }

                // SilentKiller needs the SMG and every target hit in the round to be a bullseye.
                if (stage.Player.Weapon.WeaponType == Weapon.WeaponTypes.SMG &&
                    stage.TargetManager.BullseyeHits == stage.TargetManager.TargetsHit)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.SilentKiller);
                }
            }
            else
            {
                // A lost round only adds to FailedRounds, and no award is checked.
                StatsManager.Instance.IncStatProgress(persistentData.Setup.PlayerIndex, GameStats.FailedRounds);
            }
            // Raised last, after all stats, awards and money for the round are recorded.
            if (OnRoundEnded != null)
            {
                OnRoundEnded();
            }
        }

        /// <summary>
        /// Banks RoundScore before Stage.NextRound and reads CurrentRound after it. For example, if
        /// the advance leaves CurrentRound at 3, MaxRound is set to 4.
        /// </summary>
        public void NextRound()
        {
            scoreManager.AddScore(Stage.TargetManager.RoundScore);
            Stage.NextRound();
            StatsManager.Instance.SetStatProgress(persistentData.Setup.PlayerIndex, GameStats.MaxRound, Stage.TargetManager.CurrentRound + 1);
        }

        /// <summary>
        /// Unlike NextRound, this adds nothing to the score total and leaves MaxRound alone.
        /// </summary>
        public void RetryRound()
        {
            Stage.RetryRound();
        }

        /// <summary>
        /// The base update runs first. The game starts on the first update that finds the stage
        /// Created, and while playing, any frame with the player zoomed sets hasZoomed.
        /// </summary>
        public override void Update()
        {
            base.Update();

            switch (Stage.StageState)
            {
                case StageState.Created:
                    Stage.StartGame();
                    break;
                case StageState.Playing:
                    if (Stage.Player.IsZoomed)
                    {
                        hasZoomed = true;
                    }
                    break;
            }
        }

        bool hasZoomed = false;

        protected virtual void LevelPassed()
        {
        }

        protected virtual void LevelFailed()
        {
        }

        /// <summary>
        /// Banks the last round's score, then submits the total with round CurrentRound + 1 only if
        /// the total is positive. base.FinishStage runs either way.
        /// </summary>
        public override void FinishStage()
        {
            scoreManager.AddScore(Stage.TargetManager.RoundScore);

            if (scoreManager.Score > 0)
            {
                FiringRange.Scores.GameScoreManager.Instance.SetNewScore(persistentData.Setup.PlayerIndex, Stage.TargetManager.CurrentRound + 1, scoreManager.Score);
                int position = FiringRange.Scores.GameScoreManager.Instance.ScoreOrganizer.PositionForScore(scoreManager.Score);
                int size = FiringRange.Scores.GameScoreManager.Instance.AggregateHighscores(ScorePeriod.Alltime).Count;

                // Warlord needs more than 20 all-time scores and a position within the top 5
                // percent by integer division. With 40 scores, position 2 gives 200 / 40 = 5 and
                // unlocks it, while position 3 gives 7 and does not.
                if (size > 20 && position * 100 / size <= 5)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Warlord);
                }

                List<FiringRange.Scores.GameHighscore> scores = new List<FiringRange.Scores.GameHighscore>();
                // count is the value GetFriendHighScores returns after filling scores. Both Summit
                // checks need it to be at least 5, and the second check tests count before reading
                // scores[0].
                int count = FiringRange.Scores.GameScoreManager.Instance.ScoreOrganizer.GetFriendHighScores(scores, persistentData.Setup.PlayerIndex);
                int positionFriend = FiringRange.Scores.GameScoreManager.Instance.ScoreOrganizer.FriendsPositionForScore(persistentData.Setup.PlayerIndex, scoreManager.Score);

                // Summit is granted if this score ranks first among friends, or if the top friend
                // entry matches this player's name.
                if (positionFriend == 0 && count >= 5)
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Summit);
                }

                if (count >= 5 && scores[0].CompareGamer(Quasar.GameUtils.Player.Player.GetPlayerName(persistentData.Setup.PlayerIndex)))
                {
                    AwardManager.Instance.UnlockAward(persistentData.Setup.PlayerIndex, GameAwards.Summit);
                }

                // Saves SkinManager, which received the money added at each round end, but only
                // when a score was submitted.
                SkinManager.Instance.Save(false);
            }

            base.FinishStage();
        }
    }
}
