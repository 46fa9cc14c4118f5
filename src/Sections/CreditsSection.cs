/*
 * Extends the shared credits screen with extra entries, each pairing a name with a texture and
 * either a text line or a CreditsFunctions value. It then unlocks the ThanksForPlaying award for
 * every player index the input manager reports.
 */
using Quasar;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.Scrolls;
using Quasar.Global;
using Quasar.Textures;
using FiringRange.Template;

namespace FiringRange.Sections
{
    class CreditsSection : Quasar.GameUtils.Sections.CreditsSection
    {
        #region Constants
        #endregion Constants


        #region Properties
        #endregion Properties

        #region Initialization
        public CreditsSection(int previousSectionId)
            : base(previousSectionId, ExtendedGameTemplate.Template)
        {
            
            // now special thanks
            credits.AddItem("Lorrevia Studios", TextureManager.Textures["Credits/lorrevia"],
                "Web: http://www.lorrevia.example \nTwitter: @lorrevia");
            // The entries below use the overload that takes a second name and a CreditsFunctions
            // value in place of a text line.
            credits.AddItem("Carlos Vidal", "IronFox", TextureManager.Textures["Credits/ironfox"],
                (CreditsFunctions)39);

            credits.AddItem("Pablo Serrano", "BlueComet", TextureManager.Textures["Credits/bluecomet"],
                (CreditsFunctions)95);

            credits.AddItem("Luis Navarro", "", TextureManager.Textures["Credits/luis"],
                (CreditsFunctions)65);



            // Constructing this section is enough to unlock the award for each index in
            // PlayerIndices; OnChange is called only after all entries have been added.
            foreach(var player in InputManager.PlayerIndices)
                AwardManager.Instance.UnlockAward(player, GameAwards.ThanksForPlaying);

            OnChange();
        }
        #endregion Initialization
    }
}
