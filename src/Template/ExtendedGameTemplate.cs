/*
 * Customises the base game template: it caches the menu and HUD fonts, sets fixed button sizes and
 * HUD panel metrics, creates pooled menu sounds and dialog title colours, and registers two named
 * group layouts. It then chooses which visual element is created for groups, dialogs and controls,
 * matching on the group id or the control type string. Groups with id "MainMenuGroup" get
 * menu-style selector and button items. Every layout element gets an extended title node added as
 * a child.
 */
using Quasar.GUI.Elements;
using Quasar.GUI.Elements.GroupControls;
using Quasar.Elements;
using Quasar.GUI.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using FiringRange.Template.Controls;
using Quasar.Audios;
using Quasar.Global;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Elements.Cameras;

namespace FiringRange.Template
{
    class ExtendedGameTemplate : Quasar.GameUtils.Template.GameTemplate
    {
        /// <summary>
        /// The template name that layouts pass in to pick this template.
        /// </summary>
        public static string Template = "Game";

        static BitmapFont menuFont = null;
        public static new BitmapFont MenuFont
        {
            // Looks up the font on first access and keeps it in the static field, so later reads
            // skip the font manager; the `new` modifier hides the base property rather than
            // overriding it.
            get { return menuFont = (menuFont != null)?menuFont:BitmapFontManager.Fonts["Menu"]; }
        }

        static BitmapFont hudFont = null;
        public static new BitmapFont HUDFont
        {
            get { return hudFont = (hudFont != null) ? hudFont : BitmapFontManager.Fonts["HUD"]; }
        }

        static BitmapFont hudBigFont = null;
        public static new BitmapFont HUDBigFont
        {
            get { return hudBigFont = (hudBigFont != null) ? hudBigFont : BitmapFontManager.Fonts["HUDBig"]; }
        }
        
        public override Vector2 GetButtonSize(Button button)
        {
            // Every button gets the same size, whatever the button.
            return new Vector2(460, 38);
        }        

        public ExtendedGameTemplate()
        {
            // Sets entries of the base template's HUD margin and pattern-size arrays; the other
            // entries keep the base values.
            HUDRectangleMargins[3] = 17f;
            HUDRectanglePatternSize[0] = 128f;
            HUDRectanglePatternSize[1] = 128f;

            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 5);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);
            DialogTitleColor = GameMath.RGBToVector(86, 233, 210);            
            DialogTitleColorDisabled = GameMath.RGBToVector(36, 147, 130);
            standardFont = "Standard";

            GroupConfiguration mainMenuConfig = new GroupConfiguration();
            mainMenuConfig.Loop = true;
            mainMenuConfig.NavigateMode = GroupNavigateMode.Vertical;
            // Placed a quarter of the pseudo back-buffer width to the left and an eighth of its
            // height down from the reference point; with a width of 1280, x is -320.
            mainMenuConfig.Position = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.25f, Camera2D.PseudoBackBufferHeight * 0.125f);
            mainMenuConfig.Margin = 0;
            mainMenuConfig.HorizontalMode = GroupHorizontalLayoutMode.AlignItemsToCenter;
            // Registered under the same id that CreateGroupControl checks and that SettingsSection
            // assigns to its group.
            GroupConfigurationManager.Config.AddConfig("MainMenuGroup", mainMenuConfig);

            GroupConfiguration mainConfig = new GroupConfiguration();
            mainConfig.Loop = true;
            mainConfig.NavigateMode = GroupNavigateMode.Vertical;
            mainConfig.Margin = 10;
            GroupConfigurationManager.Config.AddConfig("MainGroup", mainConfig);
        }

        public override GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            // Only selectors and buttons in the main menu group get menu items; every other
            // control type, and every other group, falls through to the base template.
            if (group.Id == "MainMenuGroup")
            {
                switch (control.ControlType)
                {
                    case "Selector":
                        return new MenuSelectorItem((Selector)control);
                    case "Button":
                        return new MenuButtonItem((Button)control);
                }
            }
                
            return base.CreateGroupControl(control, group);
        }
        
        public override DialogNode CreateDialog(Quasar.GUI.Layout layout, Dialog dialog)
        {
            // Every dialog, whatever layout it belongs to, uses the extended dialog node.
            return new ExtendedGameDialogNode(dialog);
        }
        
        public override GroupNode CreateGroup(Group group)
        {
            return base.CreateGroup(group);
        }

        public override Quasar.Element CreateControl(Quasar.GUI.Control control)
        {
            // The control type string chooses the node, and the cast assumes the control really is
            // of the matching class.
            switch (control.ControlType)
            {
                case "HighScores":
                    return new FiringRange.Template.Controls.ProHighScoresNode((Quasar.GameUtils.Template.Controls.ProHighscores<FiringRange.Scores.GameHighscore>)control);
                case "Shop":
                    return new Controls.ShopItem((Controls.Shop)control);
            }
            return base.CreateControl(control);
        }

        protected override void CreateElement(Quasar.GUI.Layout layout, Quasar.GUI.LayoutElement element)
        {
            // Does not call the base implementation; it only adds the extended title for the
            // layout.
            element.addChild(new ExtendedLayoutTitle(layout));
        }

    }
}
