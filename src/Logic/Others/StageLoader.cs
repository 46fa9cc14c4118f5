using System;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Input;
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Sections;

namespace FiringRange.Logic.Others
{
    /// <summary>
    /// Loader control of the loading section: loads the stage of the current game and builds its
    /// section, then reports the load and, once confirmed, the interaction.
    /// </summary>
    class StageLoader : Control
    {
        bool loaded;

        public StageLoader(Layout layout)
        {
        }

        public bool NeedsUserConfirm { get; set; }

        public GameSection LoadedSection { get; private set; }

        public event Action LoadFinished;
        public event Action OnInteraction;
        public event Action LoadError;

        /// <summary>
        /// Loads the stage through the current game, then builds the stage section: InitScenes
        /// before InitRenderProcesses, as StageSection needs. Without a confirmation the
        /// interaction follows at once.
        /// </summary>
        public void startLoading()
        {
            try
            {
                ArcadeGameData game = (ArcadeGameData)GameManager.CurrentGame;
                game.LoadStage();
                StageSection section = new StageSection(game.Stage);
                section.InitScenes();
                section.InitRenderProcesses();
                LoadedSection = section;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("stage loading failed: " + e);
                if (LoadError != null)
                    LoadError();
                return;
            }

            loaded = true;
            if (LoadFinished != null)
                LoadFinished();
            if (!NeedsUserConfirm)
                Interact();
        }

        public override void Update()
        {
            if (loaded && NeedsUserConfirm && InputManager.MenuInteract())
                Interact();
        }

        void Interact()
        {
            loaded = false;
            if (OnInteraction != null)
                OnInteraction();
        }
    }
}
