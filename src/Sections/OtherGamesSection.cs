/*
 * Fills the inherited other-games screen with a fixed set of entries and grants the GoodTaste
 * award as the screen is built. The base section receives the previous section id and the game's
 * antialias pass. Each entry is added to the inherited otherGames list in the order written, and
 * the award loop runs only after every entry is in place.
 */
using Quasar.GameUtils.OtherGames;

namespace FiringRange.Sections
{
    class OtherGamesSection:Quasar.GameUtils.OtherGames.OtherGamesSection
    {
        /// <summary>
        /// previousSectionId is passed to the base section unchanged, together with
        /// FiringRangeGame.AntialiasPass.
        /// </summary>
        public OtherGamesSection(int previousSectionId)
            : base(previousSectionId, FiringRangeGame.AntialiasPass)
        {
            
            // Each entry passes a title, a description translated from a language key through
            // LanguageExtender, three integers, a single string key and a list of four string
            // keys. Those four keys share the entry's prefix and end in 0 to 3.
            otherGames.AddItem("Little Racers",
                               Quasar.Language.LanguageExtender.Translate("LITTLE_RACERS_DESCRIPTION"),
                               3,
                               2009,
                               240,
                               "LR_BA",
                               new System.Collections.Generic.List<string>{"LR_0","LR_1","LR_2","LR_3"});


            // Every call uses the same argument order, so a new entry can follow this layout,
            // changing only the values.
            otherGames.AddItem("Wool", 
                               Quasar.Language.LanguageExtender.Translate("WOOL_DESCRIPTION"),
                               11,
                               2009,
                               80, 
                               "Wool_BA", new System.Collections.Generic.List<string> { "Wool_0", "Wool_1", "Wool_2", "Wool_3" });

            otherGames.AddItem("MotorHEAT", Quasar.Language.LanguageExtender.Translate("MOTORHEAT_DESCRIPTION"), 2, 2010, 80, "MH_BA", new System.Collections.Generic.List<string> { "MH_0", "MH_1", "MH_2", "MH_3" });

            otherGames.AddItem("Avatar Ninja!", Quasar.Language.LanguageExtender.Translate("AVATARNINJA_DESCRIPTION"), 5, 2010, 80, "AN_BA", new System.Collections.Generic.List<string> { "AN_0", "AN_1", "AN_2", "AN_3" });

            otherGames.AddItem("Avatar Ninja! 2", Quasar.Language.LanguageExtender.Translate("AVATARNINJA2_DESCRIPTION"), 7, 2011, 80, "AN2_BA", new System.Collections.Generic.List<string> { "AN2_0", "AN2_1", "AN2_2", "AN2_3" });

            otherGames.AddItem("Avatar Bump!", Quasar.Language.LanguageExtender.Translate("AVATARBUMP_DESCRIPTION"), 12, 2010, 80, "AB_BA", new System.Collections.Generic.List<string> { "AB_0", "AB_1", "AB_2", "AB_3" });

            otherGames.AddItem("Zombie Football Carnage", 
                Quasar.Language.LanguageExtender.Translate("ZOMBIEFOOTBALL_DESCRIPTION"),
                               2,
                               2011,
                               80,
                               "ZFC_BA",
                               new System.Collections.Generic.List<string> {"ZFC_0", "ZFC_1", "ZFC_2", "ZFC_3"});

            otherGames.AddItem("Infinity Danger", Quasar.Language.LanguageExtender.Translate("INFINITY_DANGER_DESCRIPTION"), 3, 2011, 80, "ID_BA", new System.Collections.Generic.List<string> { "ID_0", "ID_1", "ID_2", "ID_3" });

            otherGames.AddItem("Inflamous", Quasar.Language.LanguageExtender.Translate("INFLAMOUS_DESCRIPTION"), 3, 2011, 80, "IF_BA", new System.Collections.Generic.List<string> { "IF_0", "IF_1", "IF_2", "IF_3" });
            // Each call builds its own List<string>, so no two entries share a key list.
            otherGames.AddItem("Avatar Farm!", Quasar.Language.LanguageExtender.Translate("AVATARFARM_DESCRIPTION"), 8, 2011, 240, "AF_BA", new System.Collections.Generic.List<string> { "AF_0", "AF_1", "AF_2", "AF_3" });
            otherGames.AddItem("Raventhorne", Quasar.Language.LanguageExtender.Translate("RAVENTHORNE_DESCRIPTION"), 8, 2011, 240, "RT_BA", new System.Collections.Generic.List<string> { "RT_0", "RT_1", "RT_2", "RT_3" });

            otherGames.AddItem("Avatar Panic!", Quasar.Language.LanguageExtender.Translate("AVATARPANIC_DESCRIPTION"), 10, 2011, 80, "AP_BA", new System.Collections.Generic.List<string> { "AP_0", "AP_1", "AP_2", "AP_3" });

            otherGames.AddItem("Little Racers STREET", Quasar.Language.LanguageExtender.Translate("LITTLE_RACERS_STREET_DESCRIPTION"), 1, 2012, 80, "LRS_BA", new System.Collections.Generic.List<string> { "LRS_0", "LRS_1", "LRS_2", "LRS_3" });

            // UnlockAward is called once for each index in InputManager.PlayerIndices, all with
            // the same GoodTaste id.
            foreach (Microsoft.Xna.Framework.PlayerIndex playerIndex in Quasar.Input.InputManager.PlayerIndices)
            {
                // Constructing the screen again calls UnlockAward again with the same GoodTaste id.
                Quasar.GameUtils.Awards.AwardManager.Instance.UnlockAward(playerIndex, GameAwards.GoodTaste);
            }

        }
    }
}
