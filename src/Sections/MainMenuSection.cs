/*
 * Builds the main menu and routes each button to its section or dialog. The constructor clears
 * input indices and adds the Unlock button only in trial mode; each MainLoop then removes that
 * button once the game is no longer a trial. Trial mode also puts the high score table behind a
 * purchase dialog and shows an extra notice before the exit prompt. Starting a game sets up an
 * arcade game for the pressing controller and moves to the loading section.
 */
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.Language;
using Quasar.GameUtils.Template.Items._2D;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Game;
using Quasar.Common;
using FiringRange.Logic.Mode.Arcade;
using Quasar.Input;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Meshes;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Shaders;

namespace FiringRange.Sections {
    internal class MainMenuSection: GUISection {
        /// <summary>
        /// Group id and button id joined by a slash, matching the ids given in the constructor.
        /// </summary>
        const string UnlockButton="MainMenuGroup/Unlock";
        /// <summary>
        /// True when there is no Unlock button to remove; starts true and is cleared only when the
        /// button is added.
        /// </summary>
        bool purchaseButtonRemoved = true;
        public MainMenuSection(): base(ExtendedGameState.MainMenu, new Layout("", LanguageManager.Texts["MAIN_MENU"], Template.ExtendedGameTemplate.Template)) {
            InputManager.ClearIndices();
            Group buttonGroup = new Group(Layout);
            buttonGroup.SetId("MainMenuGroup");
                Layout.AddButton(buttonGroup, "PlayGame", LanguageExtender.Translate("START_GAME"), ArcadeButtonClick);
                if (PlatformInterface.Instance.IsTrial) {
                    Layout.AddButton(buttonGroup, "Unlock", LanguageExtender.Translate("UNLOCK_FULL"), PurchaseButtonClick);
                    purchaseButtonRemoved = false;
                }
                Layout.AddButton(buttonGroup, "HowToPlay", LanguageExtender.Translate("HOW_TO_PLAY_CAPS"), HowToPlayButtonClick);
                Layout.AddButton(buttonGroup, "Shop", LanguageExtender.Translate("SHOP_CAPS"), ShopButtonClick);
                Layout.AddButton(buttonGroup, "HighScores", LanguageExtender.Translate("HIGH_SCORES_CAPS"), HighScoresButtonClick);
                Layout.AddButton(buttonGroup, "Extras", LanguageExtender.Translate("EXTRAS_CAPS"), ExtrasButtonClick);
                Layout.AddButton(buttonGroup, "Exit", LanguageExtender.Translate("EXIT_CAPS"), ExitButtonClick);
            Layout.AddControl(buttonGroup);
            ButtonInstructions instructions=new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Ok, LanguageExtender.Translate("OK_CAPS"));
            Layout.AddControl(instructions);
            Layout.OnCancel+=OnCancel;
        }

        private void HighScoresButtonClick(Button button, PlayerIndex whoPressed) {
            // In trial mode the table is replaced by a yes/no dialog, and OnPurchaseDialog buys
            // only on Yes.
            if (!PlatformInterface.Instance.IsTrial)
                BaseGame.Instance.NextGameSectionId=ExtendedGameState.HighScores;
            else
                Layout.ShowDialog(LanguageManager.Texts["TRIAL_MODE_TITLE"], LanguageManager.Texts["SCORES_TRIAL"], DialogOptions.YesNo, OnPurchaseDialog);
        }

        private void OnPurchaseDialog(DialogResult result, PlayerIndex whoPressed) {
            if(result==DialogResult.Yes) {
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }

        public override void InitSection() {
            // GameManager is cleared before the base init, each time this section is entered.
            GameManager.Clear();
            base.InitSection();
        }

        /// <summary>
        /// Cancel on the menu behaves like Exit and returns true.
        /// </summary>
        private bool OnCancel(Layout layout, PlayerIndex whoPressed) {
            PromptExit(whoPressed);
            return true;
        }

        private void ShopButtonClick(Button button, PlayerIndex whoPressed) {
            // The pressing controller is recorded with InputManager.SetIndex before Shop, How to
            // play and Extras; High scores does not do this.
            InputManager.SetIndex(whoPressed);
            BaseGame.Instance.NextGameSection = new ShopSection();
        }

        private void ExitButtonClick(Button button, PlayerIndex whoPressed) {
            PromptExit(whoPressed);
        }

        private void PromptExit(PlayerIndex whoPressed) {
            // Trial mode first shows an Ok notice, and OnTrialExitDialog then shows the same
            // yes/no prompt the full game shows at once; only Yes ends the game.
            if(PlatformInterface.Instance.IsTrial)
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["TRIAL_EXIT_PROMPT"], DialogOptions.Ok, OnTrialExitDialog);
            else
                Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.YesNo, OnExitDialog);
        }
        private void OnTrialExitDialog(DialogResult result, PlayerIndex whoPressed) {
            Layout.ShowDialog(LanguageManager.Texts["EXIT"], LanguageManager.Texts["EXIT_PROMPT"], DialogOptions.YesNo, OnExitDialog);
        }

        private void HowToPlayButtonClick(Button button, PlayerIndex whoPressed) {
            InputManager.SetIndex(whoPressed);
            (Engine.Game as BaseGame).NextGameSection=new HowToPlaySection(Id);
        }

        private void ExtrasButtonClick(Button button, PlayerIndex whoPressed) {
            InputManager.SetIndex(whoPressed);
            (Engine.Game as BaseGame).NextGameSectionId=ExtendedGameState.Extras;
        }
        private void OnExitDialog(DialogResult result, PlayerIndex whoPressed) {
            if (result == DialogResult.Yes)
                (Engine.Game as BaseGame).FinishGame();
        }
        private void ArcadeButtonClick(Button button, PlayerIndex whoPressed) {
            // The setup is built for the controller that pressed, and the game is started before
            // switching to the loading section.
            ArcadeGameSetup setup=new ArcadeGameSetup(whoPressed);
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            (Engine.Game as BaseGame).NextGameSectionId=ExtendedGameState.Loading;
        }

        /// <summary>
        /// Runs each MainLoop; once trial mode ends, the Unlock button is removed if present and
        /// the flag is set either way, so the lookup is done at most once.
        /// </summary>
        private void CheckPurchaseButton() {
            if(!purchaseButtonRemoved && !PlatformInterface.Instance.IsTrial) {
                Quasar.GUI.Control ctrl=Layout.GetControl(UnlockButton);
                if(ctrl!=null) {
                    Layout.Remove(UnlockButton);
                }
                purchaseButtonRemoved=true;
            }
        }

        /// <summary>
        /// Same purchase call as the trial dialog's Yes answer.
        /// </summary>
        public void PurchaseButtonClick(Button button, PlayerIndex whoPressed) {
            PlatformInterface.Instance.TryBuy(whoPressed, Layout);
        }

        public override void MainLoop() {
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.MainMenu);
            CheckPurchaseButton();
            base.MainLoop();
        }
    }
}
