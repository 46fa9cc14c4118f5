/*
 * Shows the high score table from GameScoreManager in a titled layout with a back instruction.
 * Cancel from either the table or the layout sends the game to the main menu, and every MainLoop
 * sets the player's presence to main menu before the base loop runs.
 */
using Quasar.Language;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.Elements.Cameras;
using Quasar.Input;
using Microsoft.Xna.Framework;
using Quasar.Scenes;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using FiringRange.Scores;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Player;

namespace FiringRange.Sections {
    internal class HighScoresSection: GUISection {
        ProHighscores<GameHighscore> highScores;
        public HighScoresSection(): base(ExtendedGameState.HighScores, new Layout("", LanguageManager.Texts["HIGH_SCORES_CAPS"], Template.ExtendedGameTemplate.Template)) {
            highScores=new ProHighscores<GameHighscore>(GameScoreManager.Instance, Layout);
            highScores.OnCancel+=highScores_OnCancel;
            Layout.AddControl(highScores);
            ButtonInstructions buttonInstructions=new ButtonInstructions(Layout);
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(buttonInstructions);
            Layout.OnCancel+=OnCancel;
        }

        /// <summary>
        /// Both cancel paths go through GoBack so they behave the same.
        /// </summary>
        private void highScores_OnCancel(ProHighscores<GameHighscore> highScores, PlayerIndex whoPressed) {
            GoBack();
        }

        private bool OnCancel(Layout layout, PlayerIndex whoPressed) {
            GoBack();
            return true;
        }
        private void GoBack() {
            (Engine.Game as BaseGame).NextGameSectionId=ExtendedGameState.MainMenu;
        }

        /// <summary>
        /// Presence is set on every loop, not once on entry.
        /// </summary>
        public override void MainLoop() {
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.MainMenu);
            base.MainLoop();
        }
    }
}
