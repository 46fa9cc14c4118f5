/*
 * Shows a loading screen while a stage loader builds the next game section, then reacts to the
 * loader's events. Loading starts in initScenes, alongside a 2D scene holding the loading item. If
 * the user interacts, the loaded section becomes the game's next section and is marked accepted.
 * If the loader reports an error, the game returns to the main menu. Disposing without acceptance
 * disposes the loaded section here.
 */
using System;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Scenes;
using FiringRange.Template.Controls;
using Quasar.Scenes.Control;
using Quasar.Scenes.PostProcessing;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI.Controls;
using FiringRange.Items;
using Quasar.GameUtils.Game;
using FiringRange.Logic.Others;
using Quasar.Overlays;
using FiringRange.Logic.Mode;
using Quasar.Input;

namespace FiringRange.Sections
{
    class LoadingSection : GUISection
    {
        StageLoader loader;

        public LoadingSection()
            : base(ExtendedGameState.Loading, new Layout("", "", Template.ExtendedGameTemplate.Template))
        {
            loader = new StageLoader(Layout);
            // Set before the handlers are attached, so the loader starts out not waiting for a
            // confirmation.
            loader.NeedsUserConfirm = false;
            loader.LoadFinished += OnFinishLoad;
            loader.OnInteraction += OnInteraction;
            loader.LoadError += OnLoadError;
            Layout.AddControl(loader);
        }

        void OnInteraction()
        {
            // The accepted flag tells Dispose that ownership of the loaded section has passed to
            // the game, so it must not be disposed here.
            accepted = true;
            BaseGame.Instance.NextGameSection = loader.LoadedSection;
        }

        void OnLoadError()
        {
            BaseGame.Instance.GoToMainMenu();
        }

        void OnFinishLoad()
        {
            // The pad vibrates only when the loader waits for confirmation and vibration is
            // enabled in the config, and then every player in the current setup feels it.
            if (loader.NeedsUserConfirm && Config.GameConfig.VibrationEnabled)
                foreach (Microsoft.Xna.Framework.PlayerIndex i in Quasar.GameUtils.Logic.Mode.GameManager.CurrentSetup.PlayerIndices)
                    Gamepad.Instance(i).vibrateFor(0.4f, 0.4f, 333);
        }

        Quasar.Scene loadingScene;
        LoadingItem loadingItem;

        protected override void initScenes()
        {
            base.initScenes();
            // Loading begins only once the scenes are being built, not in the constructor.
            loader.startLoading();
            loadingItem = new LoadingItem();

            loadingScene = new Scene2D();
            loadingScene.Add(loadingItem);
            AddScene(loadingScene, true);
        } 

        public override void MainLoop()
        {            
            Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.Loading);
            base.MainLoop();
        }

        bool accepted = false;

        public override void Dispose()
        {
            // A section that was loaded but never handed over is disposed here; any exception from
            // that disposal is swallowed so the base disposal still runs.
            if (!accepted)
            {
                try
                {                    
                    if (loader.LoadedSection != null)
                        loader.LoadedSection.Dispose();
                }
                catch (Exception)
                {
                }
            }
            base.Dispose();
            
        }
    }
}
