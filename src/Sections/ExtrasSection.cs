/*
 * Extras menu section whose constructor builds one group of five buttons plus Select and Cancel
 * hints; each button picks the next section. Settings is chosen by id, while Awards, Stats,
 * Credits and Other Games are new section objects given this section's Id. Awards and Stats also
 * receive the pressing player. Cancelling from the group or the layout returns to the main menu
 * through Back.
 */
using Microsoft.Xna.Framework;
using FiringRange.Template;
using Quasar.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.Graphics.Renderers.SpriteRenderer;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.Behaviors;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Input;
using Quasar.Language;
using Quasar.Scenes;
using QuasarExtension;
using QuasarGameUtilsExtensions;

namespace FiringRange.Sections
{
    class ExtrasSection : Quasar.GameUtils.Sections.GUISection
    {
        public ExtrasSection()
            : base(ExtendedGameState.Extras, new Layout("", LanguageManager.Texts["EXTRAS_TITLE"], ExtendedGameTemplate.Template))
        {
            // The button ids set here are fixed strings, separate from the displayed labels, which
            // come from translated keys.
            Group mainMenuGroup = new Group(Layout);
            mainMenuGroup.SetId("MainMenuGroup");

            Layout.AddButton(mainMenuGroup, "Settings", LanguageExtender.Translate("SETTINGS_CAPS"), SettingsButtonClick);
            Layout.AddButton(mainMenuGroup, "Awards", LanguageExtender.Translate("AWARDS_CAPS"), AwardsButtonClick);
            Layout.AddButton(mainMenuGroup, "Stats", LanguageExtender.Translate("STATS_CAPS"), StatsButtonClick);
            Layout.AddButton(mainMenuGroup, "Credits", LanguageExtender.Translate("CREDITS_CAPS"), CreditsButtonClick);
            Layout.AddButton(mainMenuGroup, "OtherGames", LanguageExtender.Translate("OTHER_GAMES_CAPS"), OtherGamesButtonClick);

            // Cancel is handled at both group and layout level. Each handler calls Back and
            // reports the input as handled.
            mainMenuGroup.OnCancel += GroupCancel;

            Layout.AddControl(mainMenuGroup);

            ButtonInstructions buttonInstructions = new ButtonInstructions(Layout);
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.Select, LanguageExtender.Translate("OK"));
            buttonInstructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
            Layout.AddControl(buttonInstructions);

            Layout.OnCancel += LayoutCancel;
        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public bool GroupCancel(Group group, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        public void BackButtonClick(Button button, PlayerIndex whoPressed)
        {
            Back();
        }

        void Back()
        {
            BaseGame.Instance.GoToMainMenu();
        }

        void SettingsButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Settings is reached through its ExtendedGameState id rather than by building a
            // section object as the other buttons do.
            BaseGame.Instance.NextGameSectionId = ExtendedGameState.Settings;
        }

        public void AwardsButtonClick(Button button, PlayerIndex whoPressed)
        {
            // Passes the pressing player, this section's Id and the shared template to the new
            // awards list section.
            BaseGame.Instance.NextGameSection = new AwardsListSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public void OtherGamesButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new OtherGamesSection(Id);
        }

        public void CreditsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new CreditsSection(Id);
        }

        public void StatsButtonClick(Button button, PlayerIndex whoPressed)
        {
            BaseGame.Instance.NextGameSection = new StatsSection(whoPressed, Id, ExtendedGameTemplate.Template);
        }

        public override void MainLoop()
        {
            // Presence is set to the main menu on every loop, before the base loop runs.
            Player.SetPresence(GamerPresenceMode.MainMenu);
            base.MainLoop();
        }
    }
}
