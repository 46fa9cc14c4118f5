// Stand-in for the Quasar engine's own screens (how to play, credits, other games, awards and
// stats lists): each shows its items as texts, turns them with Left/Right (a list scrolls with
// Up/Down) and on B goes back to the section it was given.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Stats;
using Quasar.Input;
using Quasar.Render;
using Quasar.Scenes;

namespace Quasar.GameUtils.Sections
{
    /// <summary>Text lines shown by an engine screen.</summary>
    internal class TextLinesElement : Element
    {
        internal readonly List<string> Lines = new List<string>();

        internal override string ScreenText { get { return string.Join("\n", Lines); } }
    }

    /// <summary>A screen of pages of text: Left/Right turn them, B goes back.</summary>
    public class PagedSection : GameSection
    {
        readonly int previousSectionId;
        internal readonly List<string[]> Pages = new List<string[]>();
        internal readonly TextLinesElement Text = new TextLinesElement();
        internal int Page;

        internal PagedSection(int previousSectionId)
            : base(InitType.Normal)
        {
            this.previousSectionId = previousSectionId;
        }

        protected override void initScenes()
        {
            Scene2D scene = new Scene2D();
            scene.Add(Text);
            AddScene(scene, true);
        }

        internal void Show()
        {
            Text.Lines.Clear();
            if (Pages.Count == 0)
                return;
            Page = Math.Max(0, Math.Min(Page, Pages.Count - 1));
            Text.Lines.AddRange(Pages[Page]);
            Text.Lines.Add((Page + 1) + "/" + Pages.Count);
        }

        /// <summary>Turns to the page before (-1) or after (1), if there is one.</summary>
        internal void Turn(int delta)
        {
            if (Page + delta < 0 || Page + delta >= Pages.Count)
                return;
            Page += delta;
            Show();
        }

        public override void MainLoop()
        {
            if (InputManager.MenuLeftRepeat())
                Turn(-1);
            if (InputManager.MenuRightRepeat())
                Turn(1);
            if (InputManager.MenuCancel())
                BaseGame.Instance.NextGameSectionId = previousSectionId;
        }
    }

    public class HowToPlaySection : PagedSection
    {
        protected readonly Items howToPlay;

        public HowToPlaySection(int previousSectionId, string templateName)
            : base(previousSectionId)
        {
            howToPlay = new Items(this);
        }

        public void OnChange(bool flag) { Show(); }

        public class Items
        {
            readonly PagedSection section;

            internal Items(PagedSection section) { this.section = section; }

            public void AddItem(string text, string imageKey)
            {
                section.Pages.Add(imageKey.Length > 0 ? new[] { text, "image HowToPlay/" + imageKey } : new[] { text });
            }
        }
    }

    public class CreditsSection : PagedSection
    {
        protected readonly Entries credits;

        public CreditsSection(int previousSectionId, string templateName)
            : base(previousSectionId)
        {
            credits = new Entries(this);
            Pages.Add(new[] { "Quasar engine", "game loop, GUI, scenes, audio, input, storage, scores and awards" });
        }

        public void OnChange() { Show(); }

        public class Entries
        {
            readonly PagedSection section;

            internal Entries(PagedSection section) { this.section = section; }

            public void AddItem(string name, Texture2D image, string text)
            {
                section.Pages.Add(new[] { name, text });
            }

            public void AddItem(string name, string nick, Texture2D image, CreditsFunctions functions)
            {
                section.Pages.Add(new[] { nick.Length > 0 ? name + " \"" + nick + "\"" : name, "functions " + (int)functions });
            }
        }
    }

    /// <summary>A list of name/value rows for the player, scrolled with Up/Down.</summary>
    public class ListSection : PagedSection
    {
        const int RowsInView = 15;

        internal ListSection(int previousSectionId, string title, IEnumerable<KeyValuePair<string, string>> rows)
            : base(previousSectionId)
        {
            List<string> all = new List<string>();
            foreach (KeyValuePair<string, string> row in rows)
                all.Add(row.Key + "  " + row.Value);
            for (int i = 0; i == 0 || i < all.Count; i += RowsInView)
            {
                List<string> page = new List<string> { title };
                page.AddRange(all.GetRange(i, Math.Min(RowsInView, all.Count - i)));
                Pages.Add(page.ToArray());
            }
            Show();
        }

        public override void MainLoop()
        {
            if (InputManager.MenuUpRepeat())
                Turn(-1);
            if (InputManager.MenuDownRepeat())
                Turn(1);
            base.MainLoop();
        }
    }

    public class AwardsListSection : ListSection
    {
        public AwardsListSection(PlayerIndex player, int previousSectionId, string templateName)
            : base(previousSectionId, "AWARDS", AwardManager.Instance.Describe(player)) { }
    }

    public class StatsSection : ListSection
    {
        public StatsSection(PlayerIndex player, int previousSectionId, string templateName)
            : base(previousSectionId, "STATS", StatsManager.Instance.Describe(player)) { }
    }
}

namespace Quasar.GameUtils.OtherGames
{
    using Quasar.GameUtils.Sections;

    public class OtherGamesSection : PagedSection
    {
        protected readonly Games otherGames;

        public OtherGamesSection(int previousSectionId, RenderPass2D antialiasPass)
            : base(previousSectionId)
        {
            otherGames = new Games(this);
        }

        /// <summary>Shows the first title once the game has added them.</summary>
        public override void InitSection()
        {
            base.InitSection();
            Show();
        }

        public class Games
        {
            readonly PagedSection section;

            internal Games(PagedSection section) { this.section = section; }

            public void AddItem(string name, string description, int month, int year, int price, string bannerKey, List<string> screenshotKeys)
            {
                section.Pages.Add(new[] { name, description, month + "/" + year, "price " + price, "banner " + bannerKey, "shots " + string.Join(", ", screenshotKeys) });
            }
        }
    }
}
