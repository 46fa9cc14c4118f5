/*
 * Hosts the 2D HUD overlay for one stage and relays its end-of-round flow. RoundEnded shows the
 * round-ended banner, and the banner's finish event opens the results panel. The results panel's
 * choice is turned into an EFinishAction and raised through OnRoundResultsConfirm.
 * ShowRoundDetails and the details panel's confirmation follow a separate path out through
 * OnRoundDetailsConfirm. Every item built here reads from the same Stage passed to the
 * constructor.
 */
using Quasar.Elements;
using Quasar.Global;
using Quasar.GUI;
using Quasar.GUI.Containers;
using Quasar.GUI.Controls;
using Quasar.Language;
using Quasar.RenderEffects;
using Quasar.Scenes;
using FiringRange.Logic;
using FiringRange.Items.Game.HUD;
using FiringRange.Logic.Stage;

namespace FiringRange.Scenes
{
    /// <summary>
    /// HUD Scene for the regular game
    /// </summary>
    class HUDScene : Scene2D
    {
        public const uint GameEndLingerTime = 4000;

        public enum EFinishAction
        {
            Retry,
            NextLevel,
            Exit
        }

        public delegate void FinishConfirmation(EFinishAction action);
        /// <summary>
        /// Raised only through InvokeFinishConfirm, which is protected so derived scenes can raise
        /// it.
        /// </summary>
        public event FinishConfirmation OnFinishConfirm;
        
        public event System.Action OnRoundDetailsConfirm;
        /// <summary>
        /// Carries the results panel's choice, already translated into this scene's EFinishAction.
        /// </summary>
        public event System.Action<EFinishAction> OnRoundResultsConfirm;
        

        protected Stage stage;

        protected RoundDetailsItem roundDetails;
        protected RoundResultsItem roundResults;
        protected RoundEndedItem roundEnded;

        public HUDScene(Stage stage)
        {
            #region Allocation
            this.stage = stage;

            // Each panel's confirm or finish event is wired before the panel is added, so no event
            // can fire unhandled.
            roundDetails = new RoundDetailsItem(stage);
            roundDetails.OnConfirm += RoundDetails_OnRoundDetailsConfirm;
            Add(roundDetails);
            
            roundResults = new RoundResultsItem(stage);
            roundResults.OnConfirm += RoundResults_OnRoundResultsConfirm;
            Add(roundResults);

            roundEnded = new RoundEndedItem(stage);
            roundEnded.OnFinish += roundEnded_OnFinish;
            Add(roundEnded);

            // HUDItem and ScoreHUDItem are kept only as local variables, so this scene cannot
            // reach them after construction.
            HUDItem hud = new HUDItem(stage);
            Add(hud);

            ScoreHUDItem scoreHUD = new ScoreHUDItem(stage);
            Add(scoreHUD); 
            #endregion 
        }

        /// <summary>
        /// Runs when the round-ended banner's display time expires, which chains the banner into
        /// the results panel.
        /// </summary>
        void roundEnded_OnFinish()
        {
            //We've ended the round, now evaluate the results!
            roundResults.Show();
        }

        protected void InvokeFinishConfirm(EFinishAction action)
        {
            // The null check means raising the event with no subscribers does nothing.
            if (OnFinishConfirm != null)
                OnFinishConfirm(action);
        }
        
        void OnConfirm(EFinishAction action)
        {
            InvokeFinishConfirm(action);
        }
        
        public void ShowRoundDetails()
        {
            roundDetails.Show();
        }

        void RoundDetails_OnRoundDetailsConfirm()
        {
            // Forwards the details panel's confirmation unchanged; with no subscribers it is
            // dropped.
            if (OnRoundDetailsConfirm != null)
                OnRoundDetailsConfirm();
        }
        
        public void RoundEnded()
        {
            // Starts the banner; the results panel follows from roundEnded_OnFinish, not from this
            // call.
            roundEnded.Show();
        }
        
        void RoundResults_OnRoundResultsConfirm(RoundResultsItem.ResultAction action)
        {
            EFinishAction actionToSend;
            // Exit and Retry map one to one; Continue and any unlisted value both become
            // NextLevel.
            switch (action)
            {
                case RoundResultsItem.ResultAction.Exit:
                    actionToSend = EFinishAction.Exit;
                    break;
                case RoundResultsItem.ResultAction.Retry:
                    actionToSend = EFinishAction.Retry;
                    break;
                case RoundResultsItem.ResultAction.Continue:
                default:
                    actionToSend = EFinishAction.NextLevel;
                    break;
            }
           
            if (OnRoundResultsConfirm != null)
                OnRoundResultsConfirm(actionToSend);
        }

        public Camera StageCamera
        {
            set
            {
            }
        }
    }
}
