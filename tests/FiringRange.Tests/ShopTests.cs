/*
 * Tests the skin shop: buying with money, the awards that buying earns, the current skin of each
 * category, and how skin_data.xml is written and read back. Restart clears SkinManager's private
 * static field by reflection, so the next Instance call behaves like a new start. Fresh and
 * ReadSaved reach the file through StorageManager.Exec in blocking write and read modes. xUnit
 * builds a new ShopTests for every test, so the constructor and Dispose clear the state around
 * each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FiringRange.Items.Game;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Scenes;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.Meshes;
using Quasar.GameUtils.Storage;
using Xunit;
using Category = FiringRange.Logic.Mode.Arcade.SkinManager.SkinCategory;

namespace FiringRange.Tests
{
    public class ShopTests : IDisposable
    {
        /// <summary>Each test starts and ends with no skin_data.xml and no SkinManager.</summary>
        public ShopTests() { Fresh(null); }

        public void Dispose() { Fresh(null); }

        /// <summary>Writes skin_data.xml (null deletes it) and drops the SkinManager singleton.</summary>
        static void Fresh(string saved)
        {
            // The null case deletes the file instead of writing an empty one, so the next load
            // finds no saved skins at all.
            StorageManager.Instance.Exec((container, data) =>
            {
                if (saved == null)
                    container.DeleteFile("skin_data.xml");
                else
                    using (StreamWriter writer = new StreamWriter(container.OpenFile("skin_data.xml", FileMode.Create)))
                        writer.Write(saved);
            }, null, StorageManager.IOType.BlockingWrite);
            Restart();
        }

        /// <summary>
        /// The next SkinManager.Instance is made anew and loads skin_data.xml, as on the next start.
        /// </summary>
        static SkinManager Restart()
        {
            // GetField returns null if the field is renamed or stops being a private static, and
            // SetValue then throws here.
            typeof(SkinManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return SkinManager.Instance;
        }

        static string ReadSaved()
        {
            string text = null;
            StorageManager.Instance.Exec((container, data) =>
            {
                using (StreamReader reader = new StreamReader(container.OpenFile("skin_data.xml", FileMode.Open)))
                    text = reader.ReadToEnd();
            }, null, StorageManager.IOType.BlockingRead);
            return text;
        }

        [Fact]
        public void FullGameBuysWithMoneyAwardsAndSaves()
        {
            string[] toShop = { "Down", "Down", "A", "", "" };
            // With no money, one Right and A in the shop tries to buy a pistol skin. The screen
            // must report the failure, and Camo stays locked.
            string poor = GameHarness.RunFullGame(toShop.Concat(new[] { "Right", "A", "", "screen" }).ToArray());
            Assert.Contains("== ShopSection\nmesh Guns/M1911Mesh", poor);
            Assert.Contains("COULD_NOT_BUY", poor);
            Assert.Contains("NOT_ENOUGH_MONEY", poor);
            Assert.False(SkinManager.Instance.GetSkin(Category.Pistol, "Camo").IsUnlocked);

            // Every locked skin costs 6400 together: three guns of 300 + 1000, two targets of 200,
            // a crosshair of 100 and four effects of 500.
            SkinManager.Instance.IncMoney(6400);
            // RB moves to the next category. The seven groups of Right, A buy 2, 2, 2, 1, 1, 1 and
            // 4 skins, which are the 13 counted in the comment above, so the money ends at exactly
            // 0.
            string[] buyAll = { "Right", "A", "Right", "A", "RB", "Right", "A", "Right", "A", "RB", "Right", "A", "Right", "A",
                "RB", "Right", "A", "RB", "Right", "A", "RB", "Right", "A", "RB", "Right", "A", "Right", "A", "Right", "A", "Right", "A", "", "screen" };
            string rich = GameHarness.RunFullGame(toShop.Concat(buyAll).ToArray());
            // Both awards must appear, with show_me_the_money first; rich is passed as the failure
            // message.
            int firstAward = rich.IndexOf("award unlocked: show_me_the_money");
            Assert.True(firstAward >= 0 && rich.IndexOf("award unlocked: gold_farmer") > firstAward, rich);
            Assert.Contains("SKIN_ACID\nMONEY: 0", rich);

            // The restart must read back what the purchases saved: no money, Gold and Acid as
            // current skins, and no skin that is neither default nor unlocked.
            SkinManager loaded = Restart();
            Assert.Equal(0, loaded.Money);
            Assert.Equal("Gold", loaded.GetCurrentSkin(Category.Pistol).Name);
            Assert.Equal("Acid", loaded.GetCurrentSkin(Category.SpecialEffect).Name);
            for (Category category = Category.Pistol; category < Category.Count; category++)
                Assert.All(loaded.GetSkins(category), skin => Assert.True(skin.IsDefault || skin.IsUnlocked, category + " " + skin.Name));
        }

        /// <summary>
        /// Lists an element and then its descendants, each parent before its children, so that
        /// nested items are searched too.
        /// </summary>
        static IEnumerable<Element> Tree(Element element)
        {
            return new[] { element }.Concat(element.Children.SelectMany(Tree));
        }

        [Fact]
        public void CurrentSkinsDressTheNextStage()
        {
            SkinManager skins = SkinManager.Instance;
            skins.SetCurrentSkin(Category.Pistol, skins.GetSkin(Category.Pistol, "Gold"));
            skins.SetCurrentSkin(Category.Crosshair, skins.GetSkin(Category.Crosshair, "Red"));
            skins.SetCurrentSkin(Category.SpecialEffect, skins.GetSkin(Category.SpecialEffect, "Acid"));

            GameHarness.Run("A", "wait 70", "A", "wait 60");

            GameSection stage = BaseGame.Instance.CurrentGameSection;
            List<Element> items = stage.SceneList.Scenes.SelectMany(scene => scene.Items.SelectMany(Tree)).ToList();
            // Single fails unless there is exactly one M1911 mesh. The Gold pistol skin must give
            // it the GunShiny shader, the Red crosshair must give every reticle bar a diffuse of
            // (1, 0, 0), and Acid must be the final scene's post-process shader.
            Mesh gun = items.OfType<RenderItem>().SelectMany(item => item.Meshes).Single(mesh => mesh.Name == "Guns/M1911Mesh");
            Assert.Equal("GunShiny", gun.Shader.Name);
            Assert.All(items.OfType<ReticleItem>().Single().Children, bar => Assert.Equal(new Vector3(1, 0, 0), ((RenderItem)bar).Diffuse));
            Assert.Equal("Acid", stage.SceneList.Scenes.OfType<FinalScene>().Single().PostProcess.Mesh.Shader.Name);
        }

        [Fact]
        public void BuysOnlyLockedSkinsWithEnoughMoney()
        {
            SkinManager skins = SkinManager.Instance;
            SkinManager.Skin camo = skins.GetSkin(Category.Pistol, "Camo");
            SkinManager.Skin standard = skins.GetSkin(Category.Pistol, "Standard");

            // 299 is one short of Camo's price of 300, so Buy changes nothing. One more makes it
            // exactly affordable, and paying the price leaves 0.
            skins.IncMoney(299);
            Assert.False(skins.CanBuy(camo));
            skins.Buy(camo);
            Assert.Equal(299, skins.Money);
            Assert.False(camo.IsUnlocked);

            skins.IncMoney(1);
            Assert.True(skins.CanBuy(camo));
            skins.Buy(camo);
            Assert.Equal(0, skins.Money);
            Assert.True(camo.IsUnlocked);

            // Skins that are already owned, whether bought or default, are refused even with money
            // to spare, and the 1000 stays untouched.
            skins.IncMoney(1000);
            foreach (SkinManager.Skin owned in new[] { camo, standard })
            {
                Assert.False(skins.CanBuy(owned));
                skins.Buy(owned);
            }
            Assert.Equal(1000, skins.Money);
        }

        [Fact]
        public void LoadSkipsUnknownNamesAndKeepsTheDefaultWhereNoKnownCurrentIsSaved()
        {
            // Load skips Diamond and Gone because neither is a known skin. So Gold stays current
            // and unlocked, Camo stays locked in Pistol but is unlocked in SMG, and SMG keeps
            // Standard as its current skin.
            Fresh("<Skins money=\"1234\"><Pistol current=\"Gold\"><Skin name=\"Gold\" /><Skin name=\"Diamond\" /></Pistol>" +
                "<SMG current=\"Gone\"><Skin name=\"Camo\" /></SMG></Skins>");

            SkinManager skins = SkinManager.Instance;
            Assert.Equal(1234, skins.Money);
            Assert.Equal("Gold", skins.GetCurrentSkin(Category.Pistol).Name);
            Assert.True(skins.GetSkin(Category.Pistol, "Gold").IsUnlocked);
            Assert.False(skins.GetSkin(Category.Pistol, "Camo").IsUnlocked);
            Assert.Equal("Standard", skins.GetCurrentSkin(Category.SMG).Name);
            Assert.True(skins.GetSkin(Category.SMG, "Camo").IsUnlocked);

            // A category with no current skin, as one with no default has, is saved without one.
            skins.SetCurrentSkin(Category.Target, null);
            skins.IncMoney(1);
            // Save(true) is read back at once below, while the next test follows Save(false) with
            // SaveNow before reading. The money of 1234 plus 1 is saved as 1235.
            skins.Save(true);
            System.Xml.Linq.XElement saved = System.Xml.Linq.XDocument.Parse(ReadSaved()).Root;
            Assert.Equal("1235", saved.Attribute("money").Value);
            Assert.Equal("Standard", saved.Element("SMG").Attribute("current").Value);
            Assert.Null(saved.Element("Target").Attribute("current"));
        }

        [Fact]
        public void SaveWritesEveryCategoryAndLoadsItBack()
        {
            SkinManager skins = SkinManager.Instance;
            skins.IncMoney(77);
            for (Category category = Category.Pistol; category < Category.Count; category++)
            {
                // The last skin of each category is made current, so a restart can't pass just by
                // keeping the defaults.
                SkinManager.Skin last = skins.GetSkins(category).Last();
                last.Unlock();
                skins.SetCurrentSkin(category, last);
            }
            skins.Save(false);
            StorageManager.Instance.SaveNow();

            Assert.Equal(7, System.Xml.Linq.XDocument.Parse(ReadSaved()).Root.Elements().Count());
            SkinManager loaded = Restart();
            Assert.Equal(77, loaded.Money);
            for (Category category = Category.Pistol; category < Category.Count; category++)
            {
                SkinManager.Skin last = loaded.GetSkins(category).Last();
                Assert.True(last.IsUnlocked, category.ToString());
                // Same requires the current skin to be the very instance in the category's list,
                // not an equal copy.
                Assert.Same(last, loaded.GetCurrentSkin(category));
            }
        }
    }
}
