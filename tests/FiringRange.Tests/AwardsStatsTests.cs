/*
 * Plays scripted arcade rounds on a real game, then reads back what StatsManager and AwardManager
 * report for one pad. NewGame sets an ArcadeGameSetup, starts it through GameManager and loads its
 * stage. Round feeds that stage hits, misses, expiries and zoom frames, then runs the round clock
 * out. State picks one award's text from AwardManager.Describe. GameManager.CurrentGame and
 * AwardManager.Instance are shared statics, so each test builds its own game and reads only its
 * own pad.
 */
using System.Collections.Generic;
using System.Linq;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Stats;
using Quasar.Input;
using Xunit;

namespace FiringRange.Tests
{
    /// <summary>
    /// ArcadeGameData as the game wires it (setup, GameManager, stage loader), its stage driven
    /// through the stage's own calls. Stats are read for pad Three and awards for pad Four, which no
    /// pad-driven test uses, with the award manager made afresh as at a start.
    /// </summary>
    public class AwardsStatsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every fact. Only the first
        /// time, while no PlatformInterface exists, does a run of the game with no input lines
        /// create one.
        /// </summary>
        public AwardsStatsTests()
        {
            if (PlatformInterface.Instance == null)
                GameHarness.Run();
            PlatformInterface.Instance.InitAwardManager();
        }

        /// <summary>
        /// The setup must be set before StartGame, which builds CurrentGame from it; the cast
        /// throws InvalidCastException if another game type comes back.
        /// </summary>
        static ArcadeGameData NewGame(PlayerIndex player)
        {
            GameManager.SetSetup(new ArcadeGameSetup(player));
            GameManager.StartGame();
            ArcadeGameData game = (ArcadeGameData)GameManager.CurrentGame;
            game.LoadStage();
            game.Update();
            return game;
        }

        /// <summary>
        /// Plays the current round: at `at` seconds, b = bullseye hit, h = plain hit, m = missed
        /// shot, x = expired target, z = a frame zoomed; plain hits up to the goal if `pass`; then
        /// the minute runs out.
        /// </summary>
        static void Round(ArcadeGameData game, string shots, float at = 0, bool pass = true)
        {
            Stage stage = game.Stage;
            Target target = null;
            // The loop below relies on SpawnTarget raising OnTargetSpawn before it returns, so
            // `target` holds the target just spawned when it is broken or expired.
            stage.OnTargetSpawn += (s, t) => target = t;
            stage.StartRound();
            // Clocking `at` seconds before any shot puts every hit of the script, and so the
            // moment the goal is met, at that point of the round.
            stage.Timer.Clock(at);
            foreach (char c in shots + (pass ? "+" : ""))
            {
                if (c == 'm')
                    stage.ShotMissed();
                else if (c == 'z')
                {
                    // LT is down for one frame and one Update only; the BeginFrame after Release
                    // keeps later frames from reading it as held.
                    ConsolePad.Hold("LT");
                    ConsolePad.BeginFrame();
                    game.Update();
                    ConsolePad.Release("LT");
                    ConsolePad.BeginFrame();
                }
                // b, h and x run the body once and break. '+' keeps spawning plain hits until
                // RoundScore reaches TargetScore, which can be zero times if the script already
                // reached it. m and z never enter.
                while (c == 'b' || c == 'h' || c == 'x' || (c == '+' && stage.TargetManager.RoundScore < stage.TargetManager.CurrentRoundDescription.TargetScore))
                {
                    stage.SpawnTarget(new Vector3(0, 1.5f, -6), Vector3.Zero, Target.TargetSize.Standard, 4000, 0);
                    if (c == 'x')
                        stage.TargetTimeExceeded(target);
                    else
                        stage.TargetBroken(target, target.Position, c == 'b');
                    if (c != '+')
                        break;
                }
            }
            // The rest of the minute brings the clock to 60 seconds in all. TargetManager.Update
            // then ends the round, which is when the stats and awards checked below are recorded.
            stage.Timer.Clock(60 - at);
            stage.TargetManager.Update();
        }

        static string State(PlayerIndex player, string id)
        {
            return AwardManager.Instance.Describe(player).First(a => a.Key == id).Value;
        }

        [Fact]
        public void ARoundsEndAddsToTheStats()
        {
            ArcadeGameData game = NewGame(PlayerIndex.Three);
            Round(game, "bbhmmx", pass: false);

            Dictionary<string, string> stats = StatsManager.Instance.Describe(PlayerIndex.Three).ToDictionary(s => s.Key, s => s.Value);
            // No '+' hits were added, so the script's three hits alone meet this round's goal.
            Assert.True(game.Stage.TargetManager.RoundPassed);
            Assert.Equal("60000", stats[GameStats.PlayTime]);
            Assert.Equal("1", stats[GameStats.PlayedRounds]);
            Assert.Equal("1", stats[GameStats.WonRounds]);
            // The expiry is not a shot: b, b, h, m and m make 5. Of those, 3 hit, giving 3 / 5 =
            // 60.0% accuracy and 2 / 5 = 40.0% bullseyes.
            Assert.Equal("5", stats[GameStats.TotalShots]);
            Assert.Equal("2", stats[GameStats.TotalMisses]);
            Assert.Equal("3", stats[GameStats.TargetsHit]);
            Assert.Equal("1", stats[GameStats.TargetsMissed]);
            Assert.Equal("2", stats[GameStats.BullseyeHits]);
            // The plain hit does not stretch the two leading bullseyes' run to 3.
            Assert.Equal("2", stats[GameStats.MaxCombo]);
            Assert.Equal("60.0%", stats[GameStats.Accuracy]);
            Assert.Equal("40.0%", stats[GameStats.PistolBullseyeAccuracy]);
            Assert.Equal("5", stats[GameStats.PistolShots]);
            Assert.False(stats.ContainsKey(GameStats.SMGShots));
        }

        [Fact]
        public void SoCloseNeedsTheGoalInTheLastTwoSeconds()
        {
            ArcadeGameData game = NewGame(PlayerIndex.Four);
            Round(game, "", at: 57);
            // At 57 the goal is met with 3 seconds left and the award stays locked. RetryRound
            // replays the same round, so only the 59, with 1 second left, differs.
            Assert.Equal("locked", State(PlayerIndex.Four, GameAwards.SoClose));
            game.RetryRound();
            Round(game, "", at: 59);
            Assert.Equal("unlocked", State(PlayerIndex.Four, GameAwards.SoClose));
        }

        [Fact]
        public void BlindfireNeedsThreeRoundsWithoutZoom()
        {
            // Pad One is also driven by the pad tests, so its state is compared with its earlier
            // value rather than with locked.
            string before = State(PlayerIndex.One, GameAwards.Blindfire);
            ArcadeGameData zoomed = NewGame(PlayerIndex.One);
            for (int round = 0; round < 3; round++, zoomed.NextRound())
                Round(zoomed, round == 0 ? "z" : "");
            Assert.Equal(before, State(PlayerIndex.One, GameAwards.Blindfire));

            ArcadeGameData game = NewGame(PlayerIndex.Four);
            Round(game, "");
            game.NextRound();
            Round(game, "");
            // Two clean rounds leave it locked; the third clean one unlocks it.
            Assert.Equal("locked", State(PlayerIndex.Four, GameAwards.Blindfire));
            game.NextRound();
            Round(game, "");
            Assert.Equal("unlocked", State(PlayerIndex.Four, GameAwards.Blindfire));
        }

        [Fact]
        public void MarksmanNeedsARifleRoundPastFiveWithNoTargetMissed()
        {
            ArcadeGameData game = NewGame(PlayerIndex.Four);
            // Eight clean rounds, each followed by NextRound, leave the game on its ninth round
            // with Marksman still locked. There, one expired target keeps it locked, and a clean
            // retry unlocks it.
            for (int round = 0; round < 8; round++, game.NextRound())
                Round(game, "");
            Assert.Equal("locked", State(PlayerIndex.Four, GameAwards.Marksman));
            Round(game, "x");
            Assert.Equal("locked", State(PlayerIndex.Four, GameAwards.Marksman));
            game.RetryRound();
            Round(game, "");
            Assert.Equal("unlocked", State(PlayerIndex.Four, GameAwards.Marksman));
        }

        [Fact]
        public void SilentKillerNeedsAnSMGRoundOfBullseyesOnly()
        {
            ArcadeGameData game = NewGame(PlayerIndex.Four);
            // A first round of bullseyes only does not unlock it. In the second round, one plain
            // hit among four bullseyes keeps it locked until a retry has none.
            Round(game, "bb");
            game.NextRound();
            Round(game, "bbbbh");
            Assert.Equal("locked", State(PlayerIndex.Four, GameAwards.SilentKiller));
            game.RetryRound();
            Round(game, "bbbb");
            Assert.Equal("unlocked", State(PlayerIndex.Four, GameAwards.SilentKiller));
        }

        [Fact]
        public void ComboAwardsNeedTheirWeaponsMultiplier()
        {
            ArcadeGameData game = NewGame(PlayerIndex.Four);
            string[] ids = { GameAwards.SteadyAim, GameAwards.Quickdraw, GameAwards.Scout };
            // Rounds 0, 1 and 2 check SteadyAim, Quickdraw and Scout. In round 0, 13 bullseyes
            // leave the award locked and a retry with 14 unlocks it, while the later rounds'
            // awards stay locked.
            int[] needed = { 14, 9, 19 };
            for (int round = 0; round < 3; round++, game.NextRound())
            {
                Round(game, new string('b', needed[round] - 1), pass: false);
                Assert.Equal("locked", State(PlayerIndex.Four, ids[round]));
                game.RetryRound();
                Round(game, new string('b', needed[round]));
                for (int other = round + 1; other < 3; other++)
                    Assert.Equal("locked", State(PlayerIndex.Four, ids[other]));
                Assert.Equal("unlocked", State(PlayerIndex.Four, ids[round]));
            }
        }
    }
}
