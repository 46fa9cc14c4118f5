/*
 * Sets up the firing range game on top of BaseGame. It loads the config, registers the extended
 * template, and maps section ids to this game's section classes. It adds the awards section and,
 * when ready, a debug score section, then updates awards, stats and scores every main loop. A
 * shared background section is taken off before each section load and put back for most ids.
 * Scores are saved before the base disposes.
 */
using System;
using System.Linq;
using Quasar;
using Quasar.Base.Configurations;
using Quasar.Content;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Menus.Menu;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Stats;
using Quasar.GameUtils.Template.Learning;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.GETC.Learning;
using Quasar.Global;
using Quasar.GUI;
using Quasar.Input;
using Quasar.Language;
using Quasar.Render;
using Quasar.Render.Passes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FiringRange.Config;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Scores;
using FiringRange.Sections;
using FiringRange.Template;

namespace FiringRange
{
    class FiringRangeGame : BaseGame
    {
        /// <summary>
        /// Backing field for AntialiasPass; it is static, so every caller shares the one pass.
        /// </summary>
        private static RenderPass2D aaPass;

        public static RenderPass2D AntialiasPass
        {
            get
            {
                // The pass is built on first read with the back buffer size of that moment. Later
                // reads return the same object, so it is not rebuilt if the back buffer size
                // changes afterwards.
                if (aaPass == null)
                {
                    aaPass = new AntialiasRenderPass(Engine.BackBufferSize, 4);
                }

                return aaPass;
            }
        }

        public const string ContainerName = "FiringRangeSave";

        public FiringRangeGame() : base(ContainerName, true)
        {

        }

        /// <summary>
        /// Delegates all config loading to GameConfig.
        /// </summary>
        public override void LoadConfig()
        {
            GameConfig.LoadConfig();
        }

        public override void InitGame()
        {
            // The base runs first. After it, the splash shader is set and the award manager is
            // initialised before AwardsSection is added as an extra section.
            base.InitGame();

            Quasar.Sections.SplashScreenSection.Shader = "SplashScreen2";

            PlatformInterface.Instance.InitAwardManager();
            AddExtraSection(Quasar.GameUtils.Sections.AwardsSection.Instance);

            // Stats and scores get one update at start-up, before the first main loop.
            StatsManager.Instance.Update();
            GameScoreManager.Instance.Update();

            // The debug score section is only added when its ReadyToUse flag is set at init time.
            if (XBLIGDebugScoreSection<GameHighscore>.ReadyToUse)
            {
                AddExtraSection(new XBLIGDebugScoreSection<GameHighscore>(GameScoreManager.Instance));
            }
        }

        public override void MainLoop()
        {
            // The base loop runs first; awards, stats and scores are then updated once per loop.
            base.MainLoop();
            AwardManager.Instance.Update();

            StatsManager.Instance.Update();
            GameScoreManager.Instance.Update();
        }

        protected override void LoadTemplate()
        {
            // Registers ExtendedGameTemplate under its own Template key, the key other sections
            // pass to their base.
            TemplateManager.Templates.AddTemplate(ExtendedGameTemplate.Template, new ExtendedGameTemplate());
        }

        protected override void LoadSection(GameSection section, bool initSection)
        {
            // The background is detached before the new section loads. It is re-added below only
            // for ids outside the excluded list, so it does not stay on sections that must not
            // show it.
            if (BGSection.HasInstance)
            {
                RemoveExtraSection(BGSection.Instance);
            }

            base.LoadSection(section, initSection);

            #region Add extra sections

            // Sections 2, 3, 6 and Playing are shown without the shared background; every other
            // section gets it.
            switch (section.Id)
            {
                case 2:
                case 3:
                case 6:
                case ExtendedGameState.Playing:
                    break;
                default:
                    ((BaseGame)Engine.Game).AddExtraSection(BGSection.Instance);
                    break;
            }

            #endregion
        }

        /// <summary>
        /// Example: during Playing with a setup on players One and Two, a sign-in change on Three
        /// returns true and on One returns false. In any other state it returns true.
        /// </summary>
        protected override bool IsSignInSafe(Microsoft.Xna.Framework.PlayerIndex playerIndex, int state)
        {
            // In the Playing and Loading states a sign-in change is only accepted from a controller
            // not taking part in the current game, and never when there is no current setup.
            if (state == ExtendedGameState.Playing || state == ExtendedGameState.Loading)
            {
                GameSetup setup = GameManager.CurrentSetup;

                return setup != null && !setup.PlayerIndices.Contains(playerIndex);
            }

            return true;
        }

        protected override bool IsMenuState(int state)
        {
            switch (state)
            {
                // State 2, Playing and Loading are treated as non-menu states; everything else
                // counts as a menu.
                case 2:
                case ExtendedGameState.Playing:
                case ExtendedGameState.Loading:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Five ids get this game's own section classes; any other id falls through to the base
        /// lookup.
        /// </summary>
        public override GameSection GetSection(int sectionId)
        {
            switch (sectionId)
            {
                case ExtendedGameState.MainMenu:
                    return new MainMenuSection();
                case ExtendedGameState.Loading:
                    return new LoadingSection();
                case ExtendedGameState.Settings:
                    return new SettingsSection();
                case ExtendedGameState.Extras:
                    return new ExtrasSection();
                case ExtendedGameState.HighScores:
                    return new HighScoresSection();
            }

            return base.GetSection(sectionId);
        }

        #region Preloads

        /// <summary>
        /// Directories are preloaded before the base preload. Only Skins and ShopIcons pass true as
        /// the first flag. Only Sounds, Music, MenuMusic and Layouts pass false as the second flag.
        /// </summary>
        protected override void PreloadThings()
        {
            preloadAssetDir("Shaders/", false, true);
            preloadAssetDir("Textures/GUI/", false, true);
            preloadAssetDir("Models/", false, true);
            preloadAssetDir("Textures/", false, true);
            preloadAssetDir("Textures/HowToPlay/", false, true);
            preloadAssetDir("Textures/HUD/", false, true);
            preloadAssetDir("Textures/Models/Guns/", false, true);
            preloadAssetDir("Textures/Models/Arms/", false, true);
            preloadAssetDir("Textures/Models/Target/", false, true);
            preloadAssetDir("Textures/Models/ShootingRange/", false, true);
            preloadAssetDir("Textures/Particles/", false, true);
            preloadAssetDir("Textures/Skins/", true, true);
            preloadAssetDir("Textures/ShopIcons/", true, true);
            preloadAssetDir("Sounds/", false, false);
            preloadAssetDir("Music/", false, false);
            preloadAssetDir("MenuMusic/", false, false);
            preloadAssetDir("Layouts/", false, false);
            preloadAssetDir("Textures/Credits/", false, true);
            preloadAssetDir("Textures/OtherGames/", false, true);
            preloadAssetDir("Textures/Awards/", false, true);

            base.PreloadThings();
        }

        #endregion

        public override void Dispose()
        {
            // Scores are saved before base.Dispose so the save happens while the base game is
            // still intact.
            GameScoreManager.Instance.Save();

            base.Dispose();
        }
    }
}
