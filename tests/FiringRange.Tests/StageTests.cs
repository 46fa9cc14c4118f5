/*
 * Drives the arcade stage two ways: through whole runs of the game harness, whose printed screens
 * are split at each stage header, and directly through Stage, TargetManager and Weapon. NewRound
 * builds a stage through StageLoader and starts its game and then its first round. Spawn places a
 * target at the player's height and returns it. The direct tests move time only with
 * Stage.Timer.Clock. Expiry, reloads, round ends and removals then show up after the next Update
 * of the stage, weapon or target.
 */
using System.Linq;
using FiringRange.Logic;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Logic.Stage;
using FiringRange.Scores;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;

namespace FiringRange.Tests
{
    public class StageTests
    {
        [Fact]
        public void PlayGameShowsTheRoundThenTheHUDAndTheResultsWhenTheMinuteIsOver()
        {
            string output = GameHarness.Run("A", "wait 5", "screen", "wait 70", "A", "wait 30", "screen",
                "A", "wait 2", "screen", "wait 1720", "screen", "wait 250", "screen", "B", "wait 3", "screen");

            // Each screen dump starts with a section header, so screens[0] holds what comes before
            // the first stage screen. The main menu printed after B has its own header and so ends
            // up inside screens[5].
            string[] screens = output.Split("== StageSection");
            // The chunks are, in order: the round's intro, the HUD with a full clip of 8, the HUD
            // after one shot, the failed round, and the results.
            Assert.Contains("ROUND 1\nWEAPON\nGOAL_SCORE\n5000\nimage Weapon_Pistol", screens[1]);
            Assert.Contains("ROUND_HUD\n1\nTIME_HUD", screens[2]);
            Assert.Contains("08/08", screens[2]);
            Assert.Contains("mesh Target/TargetMesh at (", screens[2]);
            Assert.Contains("07/08", screens[3]);
            Assert.Contains("ROUND 1 FAILED", screens[4]);
            Assert.DoesNotContain("ROUND_HUD", screens[4]);
            Assert.Contains("YOUR_SCORE", screens[5]);
            Assert.Contains("(A) RETRY (B) EXIT", screens[5]);
            Assert.Contains("== MainMenuSection\nMAIN_MENU", screens[5]);
        }

        [Fact]
        public void StartPausesWithTheStageClockStillAndExitReturnsToTheMainMenu()
        {
            string output = GameHarness.Run("A", "wait 70", "A", "wait 30", "screen", "Start", "wait 100", "screen",
                "B", "wait 2", "screen", "Start", "wait 2", "Down", "Down", "A", "wait 2", "screen", "wait 40", "A", "wait 3", "screen");

            string[] screens = output.Split("== StageSection");
            // Keeps TIME_HUD and the next few characters, which are enough to catch the clock's
            // value, so later screens can be checked for an unchanged clock.
            string time = screens[1].Substring(screens[1].IndexOf("TIME_HUD"), 12);
            Assert.Contains("PAUSE_TITLE\n> RESUME\nRETRY\nEXIT", screens[2]);
            Assert.DoesNotContain("TIME_HUD", screens[2]);
            Assert.Contains(time, screens[3]);
            Assert.DoesNotContain("PAUSE_TITLE", screens[3]);
            // Five chunks mean four stage screens: playing, paused, resumed with the clock where
            // it stood, and the exit prompt, whose chunk also takes in the main menu's dump.
            Assert.Equal(5, screens.Length);
            Assert.Contains("EXIT_STAGE_PROMPT\n[Yes]  No", screens[4]);
            Assert.Contains("== MainMenuSection\nMAIN_MENU", screens[4]);
        }

        [Fact]
        public void LeavingAStageWithAPositiveScoreSubmitsItToTheHighScores()
        {
            ArcadeGameData game = StartedGame();
            game.LoadStage();
            game.Update();
            game.Stage.StartRound();
            Target target = Spawn(game.Stage, 0, -6);
            // A hit 0.3 off centre on a fresh target is not a bullseye and scores 1000, which is
            // the single record FinishStage must add.
            target.Break(target.Position + new Vector3(0.3f, 0, 0));
            int before = GameScoreManager.Instance.AggregateHighscores(ScorePeriod.AllTime).Count;

            game.FinishStage();

            GameHighscore record = GameScoreManager.Instance.AggregateHighscores(ScorePeriod.AllTime).Single(r => r.Score == 1000);
            Assert.Equal(before + 1, GameScoreManager.Instance.AggregateHighscores(ScorePeriod.AllTime).Count);
            Assert.Equal("Player1", record.Gamer);
            Assert.True(record.IsLocal);
            GameManager.Clear();
        }

        /// <summary>A game started from the main menu's setup, after the game itself has started.</summary>
        static ArcadeGameData StartedGame()
        {
            GameHarness.Run("screen");
            GameManager.SetSetup(new ArcadeGameSetup(PlayerIndex.One));
            GameManager.StartGame();
            return (ArcadeGameData)GameManager.CurrentGame;
        }

        [Fact]
        public void ADisposedStageSectionNoLongerHearsTheRoundsOfItsGame()
        {
            ArcadeGameData game = StartedGame();
            FiringRange.Logic.Others.StageLoader loader = new FiringRange.Logic.Others.StageLoader(null);
            // The section from the first load is disposed before a second load, so the round below
            // runs with one disposed section and one live one, and it must still reach RoundEnded.
            loader.startLoading();
            loader.LoadedSection.Dispose();
            loader.startLoading(); // a retry through the loading section

            game.Update();
            game.Stage.StartRound();
            game.Stage.Timer.Clock(60);
            game.Update();

            Assert.Equal(StageState.RoundEnded, game.Stage.StageState);
            GameManager.Clear();
        }

        static Stage NewRound()
        {
            // Clears any input left over from an earlier test before the stage reads the pad.
            ConsolePad.Reset();
            StageLoader.Instance.StageParameters = new StageParameters { PlayerIndex = PlayerIndex.One };
            Stage stage = (Stage)StageLoader.Instance.LoadStage();
            stage.StartGame();
            stage.StartRound();
            return stage;
        }

        static Target Spawn(Stage stage, float x, float z)
        {
            stage.SpawnTarget(new Vector3(x, GameGlobals.PlayerPosition.Y, z), Vector3.Zero, Target.TargetSize.Standard, 4000, 0);
            // The new target is taken as the last one in Targets, which relies on SpawnTarget
            // appending.
            return stage.Targets.Last();
        }

        [Fact]
        public void HitsScoreBySpeedTimesTheBullseyeComboAndAnExpiredTargetCosts1000()
        {
            Stage stage = NewRound();
            TargetManager manager = stage.TargetManager;

            Target first = Spawn(stage, 0, -6);
            // A second Break on the same target returns false and adds nothing, so each target
            // scores only once.
            Assert.True(first.Break(first.Position));
            Assert.False(first.Break(first.Position));
            Assert.Equal(2000, manager.RoundScore); // 1000 at once, x2 for the first bullseye
            Assert.Equal(1, manager.CurrentCombo);

            Target second = Spawn(stage, 0, -6);
            stage.Timer.Clock(2); // half its lifespan: 750
            // A hit 0.3 off centre is not a bullseye; it adds 750 and resets the combo to 0.
            second.Break(second.Position + new Vector3(0.3f, 0, 0));
            Assert.Equal(2750, manager.RoundScore);
            Assert.Equal(0, manager.CurrentCombo);

            // A miss still counts as a shot, so the two hits and this miss make 3 shots fired.
            stage.ShotMissed();
            Assert.Equal(0, manager.CurrentCombo);
            Assert.Equal(1, manager.ShotsMissed);
            Assert.Equal(3, manager.ShotsFired);

            Target[] late = { Spawn(stage, -2, -6), Spawn(stage, 2, -6), Spawn(stage, 4, -6) };
            // Four seconds expire all three targets, and each Update takes off 1000. The score
            // goes from 2750 to 1750, then to 750, then to 0 rather than -250, so it stops at
            // zero.
            stage.Timer.Clock(4);
            late[0].Update();
            Assert.Equal(1750, manager.RoundScore);
            late[1].Update();
            late[2].Update();
            Assert.Equal(0, manager.RoundScore);
            Assert.Equal(3, manager.TargetsMissed);
            Assert.Equal(2, manager.TargetsHit);
        }

        [Theory]
        [InlineData(5, true, 1, 1, 10000, 30)]
        [InlineData(4, false, 0, 0, 5000, 8)]
        public void ARoundEndsAfterAMinuteAndOnlyAPassMovesToTheNextWeaponAndGoal(int hits, bool passed, int nextRound, int weapon, int goal, int clip)
        {
            Stage stage = NewRound();
            // Stays null unless OnScoreGoalAchieved fires, and then holds the argument the event
            // passed.
            bool? goalFirstTime = null;
            stage.TargetManager.OnScoreGoalAchieved += first => goalFirstTime = first;
            // Each off-centre hit on a fresh target scores 1000. So 5 hits meet the goal of 5000
            // and 4 hits fall short.
            for (int i = 0; i < hits; i++)
            {
                Target target = Spawn(stage, 0, -6);
                target.Break(target.Position + new Vector3(0.3f, 0, 0));
            }
            Assert.Equal(passed ? true : (bool?)null, goalFirstTime);

            // The round lasts 60 seconds on the stage clock. At 59.9 it is still Playing, and the
            // Update after the last 0.1 ends it.
            stage.Timer.Clock(59.9f);
            stage.Update();
            Assert.Equal(StageState.Playing, stage.StageState);
            stage.Timer.Clock(0.1f);
            stage.Update();
            Assert.Equal(StageState.RoundEnded, stage.StageState);
            Assert.Equal(passed, stage.TargetManager.RoundPassed);
            Assert.Equal(0, stage.TargetManager.RoundTimeleft);

            // A pass moves to round index 1 with weapon type 1, a goal of 10000 and a clip of 30.
            // A fail repeats index 0 with a goal of 5000 and a clip of 8. Either way the round
            // score starts again at 0.
            stage.NextRound();
            Assert.Equal(StageState.RoundStarting, stage.StageState);
            Assert.Equal(nextRound, stage.TargetManager.CurrentRound);
            Assert.Equal((Weapon.WeaponTypes)weapon, stage.Player.Weapon.WeaponType);
            Assert.Equal(goal, stage.TargetManager.CurrentRoundDescription.TargetScore);
            Assert.Equal(clip, stage.Player.Weapon.RemainingBullets);
            Assert.Equal(0, stage.TargetManager.RoundScore);
        }

        [Fact]
        public void TheClipEmptiesShotByShotAfterTheShootTimeAndOnlyAFinishedReloadRefillsIt()
        {
            Stage stage = NewRound();
            Weapon weapon = stage.Player.Weapon;

            // Each loop pass adds 0.05 to complete 0.25 since the last shot, so the first shot
            // plus seven more empty the clip of 8. An empty clip leaves the weapon Ready rather
            // than reloading.
            Assert.True(weapon.Shoot());
            stage.Timer.Clock(0.2f);
            weapon.Update();
            Assert.False(weapon.Shoot()); // 250 ms between pistol shots
            for (int i = 0; i < 7; i++)
            {
                stage.Timer.Clock(0.05f);
                weapon.Update();
                Assert.True(weapon.Shoot());
                stage.Timer.Clock(0.2f);
            }
            stage.Timer.Clock(0.05f);
            weapon.Update();
            Assert.False(weapon.Shoot());
            Assert.Equal(0, weapon.RemainingBullets);
            Assert.Equal(Weapon.WeaponState.Ready, weapon.State);

            weapon.Reload();
            // A second Reload during a reload is ignored, so Reloads counts 1. At 0.9 seconds the
            // weapon still refuses to shoot, and at 1.0 it is Ready with 8 rounds.
            weapon.Reload();
            Assert.Equal(1, weapon.Reloads);
            stage.Timer.Clock(0.9f);
            weapon.Update();
            Assert.Equal(Weapon.WeaponState.Reloading, weapon.State);
            Assert.False(weapon.Shoot());
            stage.Timer.Clock(0.1f);
            weapon.Update();
            Assert.Equal(Weapon.WeaponState.Ready, weapon.State);
            Assert.Equal(8, weapon.RemainingBullets);
        }

        [Theory]
        [InlineData(0.05f, true, true)]
        [InlineData(0.3f, true, false)]
        [InlineData(0.6f, false, false)]
        public void PullingTheTriggerBreaksTheNearestTargetOnTheAimWithABullseyeWithinItsRadius(float offset, bool hit, bool bullseye)
        {
            Stage stage = NewRound();
            // The farther target on the same line is spawned first, so the hit must go to the
            // nearer target and not to the first one spawned.
            Spawn(stage, offset, -16);
            Target near = Spawn(stage, offset, -6);
            Target broken = null;
            bool wasBullseye = false;
            int missed = 0;
            stage.OnTargetBroken += (s, target, point, isBullseye) => { broken = target; wasBullseye = isBullseye; };
            stage.OnShotMissed += s => missed++;

            // Tap, BeginFrame and Update make one frame with A pressed. Reset then clears the pad
            // so no input leaks into later tests.
            ConsolePad.Tap("A");
            ConsolePad.BeginFrame();
            stage.Update();
            ConsolePad.Reset();

            // The rows place the bullseye radius between 0.05 and 0.3 and the hit radius between
            // 0.3 and 0.6. A hit and a miss both spend one of the 8 rounds, and only a hit removes
            // the near target.
            Assert.Equal(hit ? near : null, broken);
            Assert.Equal(bullseye, wasBullseye);
            Assert.Equal(hit ? 0 : 1, missed);
            Assert.Equal(7, stage.Player.Weapon.RemainingBullets);
            Assert.Equal(hit ? 1 : 2, stage.Targets.Count());
        }

        [Fact]
        public void PauseHoldsTheStageClockOnlyDuringPlayAndRetriedTargetsLeaveOnTheNextUpdate()
        {
            Stage stage = NewRound();
            stage.Update();
            // Two Updates while paused leave TotalTime unchanged, and one Update after Resume adds
            // 35.
            long time = stage.Timer.TotalTime;
            stage.Pause();
            stage.Update();
            stage.Update();
            Assert.True(stage.IsPaused);
            Assert.Equal(time, stage.Timer.TotalTime);
            stage.Resume();
            stage.Update();
            Assert.Equal(time + 35, stage.Timer.TotalTime);

            Spawn(stage, 0, -6);
            int removed = 0;
            stage.OnTargetRemoved += (s, target) => removed++;
            // This Pause comes during RoundStarting. The retried target stays listed but no longer
            // counts, and the next Update still removes it and raises OnTargetRemoved once.
            stage.RetryRound();
            stage.Pause();
            Assert.Equal(StageState.RoundStarting, stage.StageState);
            Assert.Single(stage.Targets);
            Assert.Equal(0, stage.Targets.EffectiveCount);
            Assert.Equal(0, removed);
            stage.Update();
            Assert.Empty(stage.Targets);
            Assert.Equal(1, removed);
        }
    }
}
