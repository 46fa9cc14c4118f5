/*
 * Hosts the shop control on a titled layout with a single Back button hint. Both the layout's
 * cancel and the shop control's own cancel end in Back, which only sets the next section id on the
 * game instance. Each MainLoop pass sets the shop presence first, and Dispose saves storage before
 * base cleanup.
 */
using FiringRange.Template;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Quasar.GUI.Controls;
using Quasar.Language;

using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.Input;
using Quasar.GameUtils.Storage;
using Quasar.Sounds;

namespace FiringRange.Sections
{
    /// <summary>
    /// Shop screen (ExtendedGameState.Shop); leaving always goes to the main menu.
    /// </summary>
    class ShopSection:GUISection
    {
        const string MainGroup = "MainGroup";

        
        

        ButtonInstructions instructions;


        Template.Controls.Shop shop;


        public ShopSection()
            : base(ExtendedGameState.Shop, new Layout("", LanguageManager.Texts["SHOP_TITLE"], ExtendedGameTemplate.Template))
        {
            // Cancel on the layout itself and cancel inside the shop control are both wired to
            // Back, so either one leads to the same section.
            Layout.OnCancel += LayoutCancel;

            shop = new Template.Controls.Shop(Layout);
            shop.OnCancel += ShopCancel;
            shop.OnChange += OnChange;
            Layout.AddControl(shop);
            
            
            instructions = new ButtonInstructions(Layout);
            // Only a Cancel hint is shown, labeled with the translated BACK text.
            instructions.AddInstructions(Quasar.Input.InputManager.MenuInputCodes.Cancel, "BACK".Translate());
            // OnChange has an empty body, so this call and the shop's OnChange events have no
            // effect.
            OnChange();

            Layout.AddControl(instructions);
        }

        

        void OnChange()
        {

        }


        void ShopCancel()
        {
            Back();



        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            // Returns true to the layout after the main menu has been requested.
            return true;
        }

        void Back()
        {
            FiringRangeGame.Instance.NextGameSectionId = ExtendedGameState.MainMenu;
        }

        public override void MainLoop()
        {
            // Presence is set again on every MainLoop pass, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.Shop);
            
            base.MainLoop();
        }

        public override void Dispose()
        {
             // Storage is saved before base.Dispose tears the section down.
             StorageManager.Instance.SaveNow();
            base.Dispose();


        }

       

       
    }
}
