/*
 * Checks that settings changed on the settings screen, or saved through GameConfig, come back on
 * the next start. The settings live in static fields on audio, gamepad, score manager and player,
 * and SetLive writes all seven at once. GameConfig.SaveConfig stores those fields and LoadConfig
 * pushes the stored values back into them. These statics and the saved settings outlive each test,
 * so every test ends by saving the first start's values again.
 */
using System.Linq;
using FiringRange.Config;
using FiringRange.Logic.Stage;
using FiringRange.Scores;
using Quasar.Input;
using Xunit;

namespace FiringRange.Tests
{
    public class SettingsTests
    {
        static void SetLive(float sound, float music, bool vibration, bool p2p, float sensitivity, bool invertV, bool invertH)
        {
            Quasar.Audio.SoundVolume = sound;
            Quasar.Audio.MusicVolume = music;
            Gamepad.VibrationEnabled = vibration;
            GameScoreManager.EnableP2P = p2p;
            Player.Sensitivity = sensitivity;
            Player.InvertVertical = invertV;
            Player.InvertHorizontal = invertH;
        }

        /// <summary>Saves the first start's values again, for the tests that follow.</summary>
        static void SaveDefaults()
        {
            SetLive(0.8f, 0.5f, true, true, 0.2f, false, false);
            GameConfig.SaveConfig();
        }

        /// <summary>
        /// Puts five Downs and two A presses in front of the given lines, each A followed by an
        /// empty entry, which leads from the main menu to the settings screen; the game is then run
        /// with the lines that follow.
        /// </summary>
        static string InSettings(params string[] lines)
        {
            return GameHarness.Run(new[] { "Down", "Down", "Down", "Down", "Down", "A", "", "A", "" }.Concat(lines).ToArray());
        }

        [Fact]
        public void SettingsAreSavedAndHoldOnTheNextStart()
        {
            try
            {
                string first = InSettings("screen");
                Assert.Contains("< 80% >", first);
                Assert.Contains("< 50% >", first);
                // Sensitivity 0.2 shows as 3 here, and 0.3 shows as 4 further down.
                Assert.Contains("< 3 >", first);

                // The three Rights come after zero, four and five Downs. They must leave sound at
                // 90%, sensitivity at 0.3 and vertical invert on, while horizontal invert stays
                // off.
                InSettings("Right", "Down", "Down", "Down", "Down", "Right", "Down", "Right", "A", "", "screen");
                // The live values go back to the first start's values, so the next run can only
                // show 90% and 4 if it reads them back from what was saved.
                SetLive(0.8f, 0.5f, true, true, 0.2f, false, false);

                string next = InSettings("screen");
                Assert.Contains("< 90% >", next);
                Assert.Contains("< 4 >", next);
                Assert.Equal(0.9f, Quasar.Audio.SoundVolume, 3);
                Assert.Equal(0.3f, Player.Sensitivity, 3);
                Assert.True(Player.InvertVertical);
                Assert.False(Player.InvertHorizontal);
            }
            finally
            {
                SaveDefaults();
            }
        }

        [Theory]
        [InlineData(0.3f, 1f, false, false, 0.7f, true, false)]
        [InlineData(1f, 0f, true, true, 0f, false, true)]
        public void GameConfigKeepsEveryValue(float sound, float music, bool vibration, bool p2p, float sensitivity, bool invertV, bool invertH)
        {
            try
            {
                SetLive(sound, music, vibration, p2p, sensitivity, invertV, invertH);
                GameConfig.SaveConfig();
                Assert.Equal(new object[] { vibration, p2p, sensitivity, invertV, invertH },
                    new object[] { GameConfig.VibrationEnabled, GameConfig.P2PEnabled, GameConfig.Sensitivity, GameConfig.InvertVertical, GameConfig.InvertHorizontal });

                // Both the live values and GameConfig's own fields are set to differ from every
                // data row. The asserts after LoadConfig then pass only if the values come back
                // from storage and not from fields left in memory.
                SetLive(0.5f, 0.5f, !vibration, !p2p, 0.5f, !invertV, !invertH);
                GameConfig.VibrationEnabled = !vibration;
                GameConfig.P2PEnabled = !p2p;
                GameConfig.Sensitivity = 0.5f;
                GameConfig.InvertVertical = !invertV;
                GameConfig.InvertHorizontal = !invertH;
                GameConfig.LoadConfig();

                Assert.Equal(new object[] { sound, music, vibration, p2p, sensitivity, invertV, invertH },
                    new object[] { Quasar.Audio.SoundVolume, Quasar.Audio.MusicVolume, Gamepad.VibrationEnabled, GameScoreManager.EnableP2P, Player.Sensitivity, Player.InvertVertical, Player.InvertHorizontal });
            }
            finally
            {
                SaveDefaults();
            }
        }
    }
}
