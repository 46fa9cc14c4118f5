/*
 * A how-to-play section that fills the base list with eight translated pages and passes this
 * game's template to the base.
 */
using Quasar;
using Quasar.Base;
using Quasar.Content;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Menus;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.Global;
using Quasar.Language;
using Quasar.Layout.Elements;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Render;
using Quasar.Render.Passes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FiringRange.Template;

namespace FiringRange.Sections
{
    class HowToPlaySection : Quasar.GameUtils.Sections.HowToPlaySection
    {
        public HowToPlaySection(int previousSectionId) : base(previousSectionId, ExtendedGameTemplate.Template)
        {
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_0"), "0");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_1"), "1");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_2"), "2");
            // Pages 3 and 5 pass an empty second argument, unlike the others, which pass their own
            // index.
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_3"), "");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_4"), "4");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_5"), "");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_6"), "6");
            howToPlay.AddItem(LanguageExtender.Translate("HOW_TO_PLAY_7"), "7");

            // OnChange is called only after all eight items are added.
            OnChange(false);
        }
    }
}
