/*
 * Checks the first screen: the game opens in the main menu with START_GAME selected and every main
 * button listed, and one Down moves the selection to UNLOCK_FULL.
 */
using Xunit;

namespace FiringRange.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsInTheMainMenuAndEndsWithTheInput()
        {
            string output = GameHarness.Run("screen", "Down", "screen");

            string[] screens = output.Split("== MainMenuSection");
            // Three chunks: the text before the first menu header, then the two printed menus.
            Assert.Equal(3, screens.Length);
            Assert.Contains("MAIN_MENU", screens[1]);
            Assert.Contains("> START_GAME", screens[1]);
            foreach (string button in new[] { "UNLOCK_FULL", "HOW_TO_PLAY_CAPS", "SHOP_CAPS", "HIGH_SCORES_CAPS", "EXTRAS_CAPS", "EXIT_CAPS" })
                Assert.Contains(button, screens[1]);
            Assert.Contains("> UNLOCK_FULL", screens[2]);
        }
    }
}
