// Stand-in for the Quasar engine's game core: start sequence, frame loop, section changes,
// content and the platform (a trial whose store answers unpaid).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Quasar.ContentPipeline;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GUI;
using Quasar.Input;

namespace Quasar.Global
{
    public static class Engine
    {
        static readonly List<Action> disposeHandlers = new List<Action>();
        static readonly ContentLoader content = new ContentLoader();

        public static Vector2 BackBufferSize { get; internal set; } = new Vector2(1280, 720);
        public static float AspectRatio { get { return BackBufferSize.X / BackBufferSize.Y; } }
        public static Quasar.GameUtils.Game.BaseGame Game { get; internal set; }
        public static ContentLoader ContentManager { get { return content; } }

        public static void RegisterDisposeHandler(Action handler) { disposeHandlers.Add(handler); }

        internal static void RunDisposeHandlers()
        {
            foreach (Action handler in disposeHandlers.ToArray())
                handler();
            disposeHandlers.Clear();
        }
    }
}

namespace Quasar.ContentPipeline
{
    /// <summary>The text of an XML content file.</summary>
    public class XmlSource
    {
        public string XmlCode { get; internal set; }
    }

    public class ImageSource
    {
    }

    /// <summary>Reads content from Content/ beside the game's binaries; only XML ships.</summary>
    public class ContentLoader
    {
        public T Load<T>(string assetName) where T : class
        {
            if (typeof(T) != typeof(XmlSource))
                return null;
            string path = Path.Combine(AppContext.BaseDirectory, "Content", assetName + ".xml");
            return new XmlSource { XmlCode = File.ReadAllText(path) } as T;
        }
    }
}

namespace Quasar
{
    public class TemplateManager
    {
        static readonly TemplateManager templates = new TemplateManager();
        readonly Dictionary<string, Quasar.GameUtils.Template.GameTemplate> byName = new Dictionary<string, Quasar.GameUtils.Template.GameTemplate>();

        public static TemplateManager Templates { get { return templates; } }

        public void AddTemplate(string name, Quasar.GameUtils.Template.GameTemplate template)
        {
            byName[name] = template;
            Quasar.GameUtils.Template.GameTemplate.Last = template;
        }

        internal Quasar.GameUtils.Template.GameTemplate Get(string name)
        {
            Quasar.GameUtils.Template.GameTemplate t;
            return byName.TryGetValue(name ?? "", out t) ? t : Quasar.GameUtils.Template.GameTemplate.Last;
        }
    }
}

namespace Quasar.GameUtils.Game
{
    public enum GamerPresenceMode { MainMenu, Loading, Customizing, Shop, StageScore, StageRound }

    public class BaseGame
    {
        static BaseGame instance;

        readonly List<ExtraSection> extraSections = new List<ExtraSection>();
        int? nextSectionId;
        GameSection nextSection;
        internal bool Finished;

        public static BaseGame Instance { get { return instance; } }

        protected BaseGame(string containerName, bool flag)
        {
        }

        internal static void SetInstance(BaseGame game) { instance = game; }

        public int NextGameSectionId { set { nextSectionId = value; nextSection = null; } }
        public GameSection NextGameSection { set { nextSection = value; nextSectionId = null; } }
        public GameSection CurrentGameSection { get; private set; }
        internal IEnumerable<ExtraSection> ExtraSections { get { return extraSections; } }

        public void GoToMainMenu() { NextGameSectionId = 0; }
        public void FinishGame() { Finished = true; }

        public void AddExtraSection(ExtraSection section)
        {
            if (section == null || extraSections.Contains(section))
                return;
            section.InitOnce();
            extraSections.Add(section);
        }

        public void RemoveExtraSection(ExtraSection section) { extraSections.Remove(section); }

        protected void preloadAssetDir(string directory, bool flag1, bool flag2) { }

        public virtual void LoadConfig() { }
        public virtual void InitGame() { }
        protected virtual void LoadTemplate() { }
        protected virtual void PreloadThings() { }
        protected virtual bool IsSignInSafe(PlayerIndex player, int state) { return true; }
        protected virtual bool IsMenuState(int state) { return true; }

        /// <summary>The engine's own sections: none is reached by id here.</summary>
        public virtual GameSection GetSection(int sectionId) { return null; }

        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            CurrentGameSection = section;
            if (initSection)
                section.InitSection();
        }

        /// <summary>Loads the section asked for, if any, disposing the one it replaces.</summary>
        internal void ChangeSection()
        {
            GameSection section = nextSection;
            if (nextSectionId.HasValue)
                section = GetSection(nextSectionId.Value);
            nextSection = null;
            nextSectionId = null;
            if (section == null)
                return;
            if (CurrentGameSection != null && CurrentGameSection != section)
                CurrentGameSection.Dispose();
            LoadSection(section, true);
        }

        public virtual void MainLoop()
        {
            ChangeSection();
            if (CurrentGameSection != null)
                CurrentGameSection.MainLoop();
            foreach (ExtraSection extra in extraSections.ToArray())
                extra.MainLoop();
            if (CurrentGameSection != null)
                CurrentGameSection.UpdateScenes();
            foreach (ExtraSection extra in extraSections.ToArray())
                extra.UpdateScenes();
            StorageManager.Instance.RunQueue();
        }

        internal void Start()
        {
            LoadConfig();
            LoadTemplate();
            PreloadThings();
            InitGame();
            NextGameSectionId = 0;
            ChangeSection();
        }

        /// <summary>Writes what the managers still hold and runs the storage queue.</summary>
        public virtual void Dispose()
        {
            if (AwardManager.Instance != null)
                AwardManager.Instance.Update();
            Quasar.GameUtils.Stats.StatsManager.Instance.Update();
            StorageManager.Instance.SaveNow();
        }
    }

    public class PlatformInterface
    {
        public static PlatformInterface Instance { get; internal set; }

        /// <summary>Always a trial: only a test's own call makes a full game.</summary>
        public bool IsTrial { get; internal set; } = true;
        public bool IsGuideVisible { get { return false; } }

        public void InitAwardManager() { AwardManager.Create(); }

        /// <summary>The store stand-in sells nothing: the game stays a trial.</summary>
        public void TryBuy(PlayerIndex player, Quasar.GUI.Layout layout)
        {
            Console.WriteLine("store: the purchase was not completed; the game stays a trial");
        }

        public bool SendToFriends(PlayerIndex player, string message)
        {
            Console.WriteLine("to friends of " + Quasar.GameUtils.Player.Player.GetPlayerName(player) + ": " + message);
            return true;
        }
    }
}

namespace Quasar.GameUtils.Player
{
    public static class Player
    {
        public static void SetPresence(Quasar.GameUtils.Game.GamerPresenceMode mode) { }
        public static void SetPresence(Quasar.GameUtils.Game.GamerPresenceMode mode, int value) { }

        /// <summary>The signed-in profile of each pad is "Player1", "Player2", ...</summary>
        public static string GetPlayerName(PlayerIndex player) { return "Player" + ((int)player + 1); }
    }
}

namespace Quasar.GameUtils.XBLIG.Game
{
    using Quasar.GameUtils.Game;
    using Quasar.Global;

    public class SimpleXNAGame
    {
        public SimpleXNAGame(int width, int height, bool flag1, bool flag2, bool flag3, bool flag4)
        {
            Engine.BackBufferSize = new Vector2(width, height);
            Camera2D.SetSize(width, height);
        }

        /// <summary>
        /// Starts the game, then runs one frame per line of standard input until the game finishes
        /// or the input ends; then disposes the game.
        /// </summary>
        public void Run(BaseGame game)
        {
            Engine.Game = game;
            BaseGame.SetInstance(game);
            ConsolePad.Reset();
            game.Start();
            string line;
            while (!game.Finished && (line = Console.In.ReadLine()) != null)
                RunLine(game, line);
            game.Dispose();
            Engine.RunDisposeHandlers();
            Console.Out.Flush();
        }

        static void RunLine(BaseGame game, string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            bool frame = words.Length == 0;
            int wait = 0;
            bool print = false;
            for (int i = 0; i < words.Length; i++)
            {
                string w = words[i];
                if (w == "screen")
                    print = true;
                else if (ConsolePad.IsButton(w))
                {
                    ConsolePad.Tap(w);
                    frame = true;
                }
                else if ((w == "hold" || w == "release") && i + 1 < words.Length && ConsolePad.IsButton(words[i + 1]))
                {
                    if (w == "hold")
                        ConsolePad.Hold(words[++i]);
                    else
                        ConsolePad.Release(words[++i]);
                    frame = true;
                }
                else if ((w == "lstick" || w == "rstick") && i + 2 < words.Length && IsNumber(words[i + 1]) && IsNumber(words[i + 2]))
                {
                    Vector2 v = new Vector2(ParseNumber(words[i + 1]), ParseNumber(words[i + 2]));
                    v = Vector2.Clamp(v, -Vector2.One, Vector2.One);
                    if (w == "lstick")
                        ConsolePad.LeftStick = v;
                    else
                        ConsolePad.RightStick = v;
                    i += 2;
                    frame = true;
                }
                else if (w == "wait" && i + 1 < words.Length && int.TryParse(words[i + 1], out wait))
                    i++;
                else
                    Console.Error.WriteLine("pad: unknown word '" + w + "' skipped");
            }
            if (frame && !game.Finished)
                Frame(game);
            for (int n = 0; n < wait && !game.Finished; n++)
                Frame(game);
            if (print)
                Screen.Print(game);
        }

        static bool IsNumber(string s) { float f; return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f); }
        static float ParseNumber(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>One frame: the pad's input, 1/60 s on the default timer, the game's main loop.</summary>
        internal static void Frame(BaseGame game)
        {
            ConsolePad.BeginFrame();
            Timer.DefaultTimer.Clock(1 / 60f);
            game.MainLoop();
            ConsolePad.EndFrame();
        }
    }

    public static class XBLIGPlatformInterface
    {
        public static void Init(SimpleXNAGame game)
        {
            PlatformInterface.Instance = new PlatformInterface();
        }
    }
}
