/*
 * Runs the whole game through GameHarness with scripted pad lines, where "screen" prints the
 * current screens, and checks the printed text. Screens cuts that text at each "== " header and
 * drops the AwardsSection and BGSection parts. Its indexes therefore count only the sections under
 * test.
 */
using System.Linq;
using Quasar.GameUtils.Game;
using Xunit;

namespace FiringRange.Tests
{
    public class MenuTests
    {
        static string[] Repeat(string line, int times)
        {
            return Enumerable.Repeat(line, times).ToArray();
        }

        /// <summary>The current section's part of each printed screen.</summary>
        static string[] Screens(string output)
        {
            // Skip(1) drops the text before the first header.
            return output.Split("== ").Skip(1).Where(s => !s.StartsWith("AwardsSection") && !s.StartsWith("BGSection")).ToArray();
        }

        [Fact]
        public void ExitPromptsTwiceAndYesEndsTheGame()
        {
            string[] screens = GameHarness.Run("B", "screen", "A", "screen", "Right", "A", "screen", "Up", "A", "A", "A", "screen")
                .Split("== MainMenuSection");

            // Four parts: the text before the first menu printout, then three printouts. The first
            // of those shows the trial exit prompt after B.
            Assert.Equal(4, screens.Length);
            Assert.Contains("TRIAL_EXIT_PROMPT\n[Ok]", screens[1]);
            Assert.Contains("EXIT_PROMPT\n[Yes]", screens[2]);
            Assert.DoesNotContain("EXIT_PROMPT", screens[3]);
            Assert.Contains("> START_GAME", screens[3]);
        }

        [Fact]
        public void TheStoreLeavesTheGameATrial()
        {
            string output = GameHarness.Run("Down", "A", "Down", "Down", "Down", "A", "screen", "A", "", "screen");

            // Splitting gives one more part than there are markers, so 3 parts mean the store was
            // opened twice.
            Assert.Equal(2, output.Split("store: ").Length - 1);
            Assert.Contains("SCORES_TRIAL\n[Yes]", output);
            Assert.Contains("UNLOCK_FULL", output.Split("== MainMenuSection").Last());
            Assert.True(PlatformInterface.Instance.IsTrial);
        }

        [Fact]
        public void HowToPlayTurnsEightPages()
        {
            string[] screens = Screens(GameHarness.Run(new[] { "Down", "Down", "A", "", "screen", "Right", "screen" }
                .Concat(Repeat("Right", 7)).Concat(new[] { "screen", "B", "", "screen" }).ToArray()));

            Assert.Contains("HOW_TO_PLAY_0\nimage HowToPlay/0", screens[0]);
            Assert.Contains("HOW_TO_PLAY_1", screens[1]);
            // After page 1, seven more Rights would go past page 7, yet page 7 is still shown, so
            // paging stops at the last of the eight pages.
            Assert.Contains("HOW_TO_PLAY_7", screens[2]);
            Assert.StartsWith("MainMenuSection", screens[3]);
        }

        [Fact]
        public void CreditsAndOtherGamesShowTheirEntriesAndUnlockOnce()
        {
            string[] toExtras = { "Down", "Down", "Down", "Down", "Down", "A", "" };
            string[] credits = toExtras.Concat(new[] { "Up", "Up", "A", "", "screen", "Right", "screen" }).Concat(Repeat("Right", 3))
                .Concat(new[] { "screen", "B", "", "screen" }).ToArray();
            string[] otherGames = toExtras.Concat(new[] { "Up", "A", "", "screen" }).Concat(Repeat("Right", 12))
                .Concat(new[] { "screen", "B", "", "screen" }).ToArray();

            // The first run opens both screens in one game and unlocks both awards. The saves
            // under the run's HOME keep them, so the two later runs unlock nothing.
            string first = GameHarness.Run(credits.Concat(otherGames.Skip(toExtras.Length)).ToArray());
            string again = GameHarness.Run(credits) + GameHarness.Run(otherGames);

            Assert.Contains("award unlocked: thanks_for_playing", first);
            Assert.Contains("award unlocked: good_taste", first);
            Assert.DoesNotContain("award unlocked", again);
            // In `again`, screens 0 to 3 are the credits' pages and then the extras after B.
            // Screens 4 to 6 are the other games' first and last entries and then the extras
            // again.
            string[] screens = Screens(again);
            Assert.Contains("Lorrevia Studios\nWeb: http://www.lorrevia.example", screens[1]);
            Assert.Contains("Luis Navarro\nfunctions 65", screens[2]);
            Assert.StartsWith("ExtrasSection", screens[3]);
            Assert.Contains("Little Racers\nLITTLE_RACERS_DESCRIPTION\n3/2009\nprice 240\nbanner LR_BA", screens[4]);
            Assert.Contains("Little Racers STREET", screens[5]);
            Assert.StartsWith("ExtrasSection", screens[6]);
        }
    }
}
