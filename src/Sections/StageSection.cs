/*
 * Runs one arcade stage: it builds the pause menu, the scenes and the render chain, and each frame
 * drives pause, trial and exit handling. The constructor turns saving off and hooks stage and game
 * events. InitScenes must run before InitRenderProcesses, because the render passes take the
 * scenes as sources. The 3D and 2D scenes draw into the antialias pass, whose target is blurred
 * and handed to FinalScene. FinalScene, the HUD and the pause layout are drawn by the main pass.
 * Dispose turns saving back on, unhooks the game events and forces a garbage collection.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.GameUtils.Logic.Content;
using Quasar.GameUtils.Render;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using FiringRange.Items;
using FiringRange.Items.Game;
using Quasar.Render;
using FiringRange.Logic.Stage;
using Quasar.ContentPipeline;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Render.Effects;
using FiringRange.Scenes;
using FiringRange.Template;
using Quasar.GameUtils.Render.Effects.Utils;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Globals;
using Quasar.Global.Telemetry;
using static Quasar.Global.Timer;
using Quasar.Graphics;
using Quasar.Input;
using Quasar.Language;
using Microsoft.Xna.Framework;
using FiringRange.Logic.Mode.Arcade;
using Quasar.GameUtils.Render.Shaders.Utils;
using Quasar.GameUtils;
using Quasar.Render.Sorters;
using static FiringRange.Logic.Stage.Weapon;
using ImageSource = Quasar.ContentPipeline.ImageSource;
using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

namespace FiringRange.Sections
{
  class StageSection : GameSection
  {
    #region Members
    StageScene stageScene;
    Stage2DScene stage2DScene;
    HUDScene HUDScene;
    Quasar.Scene layoutScene;

    FiringRange.Logic.Stage.Stage stage;

    private Layout pauseLayout;

    FinalScene finalPP;

    Group pauseGroup;
    #endregion

    
    
    public StageSection(FiringRange.Logic.Stage.Stage stage)
      : base(InitType.ContentOnFirstInit)
    {
      // Saving stays off for the whole stage and is turned back on in Dispose.
      StorageManager.Instance.SaveEnabled = false;
      GameManager.CurrentGame.OnStageFinished += OnStageFinished;
      this.stage = stage;

      // GUI stuff...
      pauseLayout = new Layout("Pause", LanguageExtender.Translate("PAUSE_TITLE"), ExtendedGameTemplate.Template);
      pauseGroup = new Group(pauseLayout);
      pauseGroup.SetId("MainMenuGroup");
      // Cancel on both the group and the layout resumes play, through separate OnResume overloads.
      pauseGroup.OnCancel += OnResume;
      var resumeBtn = pauseLayout.AddButton(pauseGroup, "Resume", LanguageExtender.Translate("RESUME"), OnResume);
      pauseLayout.AddButton(pauseGroup, "Retry", LanguageExtender.Translate("RETRY"), OnRetry);
      pauseLayout.AddButton(pauseGroup, "Exit", LanguageExtender.Translate("EXIT"), OnExit);
      pauseLayout.AddControl(pauseGroup);
      // Resume has focus when the pause menu opens.
      pauseGroup.ActiveControl = resumeBtn;

      var instructions = new ButtonInstructions(pauseLayout);
      instructions.AddInstructions(InputManager.MenuInputCodes.Ok, LanguageExtender.Translate("OK"));
      instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, LanguageExtender.Translate("BACK"));
      pauseLayout.AddControl(instructions);

      pauseLayout.OnCancel += OnResume;

      stage.OnGameFinished += stage_OnGameFinished;
      stage.OnRoundPrepared += OnRoundPrepared;
      stage.OnTargetBroken += stage_OnTargetBroken;

      ((ArcadeGameData)GameManager.CurrentGame).OnRoundEnded += OnRoundEnded;
    }

    /// <summary>
    /// Set when the trial limit pauses the stage. While set, Resume refuses to continue while the
    /// guide is visible, and MainLoop shows the trial dialog again.
    /// </summary>
    bool trialCausedPause = false;
    void stage_OnTargetBroken(Logic.Stage.Stage arg1, Target arg2, Vector3 arg3, bool arg4)
    {
      // Presence shows CurrentRound + 1, so in trial mode breaking a target pauses play from the
      // fourth displayed round onward.
      if (arg1.TargetManager.CurrentRound >= 3 && PlatformInterface.Instance.IsTrial)
      {
        trialCausedPause = true;

        // If the guide or another dialog is up, the dialog waits; MainLoop shows it later while
        // paused.
        if (!PlatformInterface.Instance.IsGuideVisible && !pauseLayout.IsDialogShown)
          ShowTrialDialog();

        stage.Pause();
      }
    }
    
    void OnRoundEnded()
    {
      HUDScene.RoundEnded();
    }

    void stage_OnGameFinished(FiringRange.Logic.Stage.Stage stage)
    {
      XACTJukebox.Instance.Stop();
    }

    private void ShowTrialDialog()
    {
      pauseLayout.ShowDialog(LanguageManager.Texts["TRIAL_ENDED_TITLE"], LanguageManager.Texts["TRIAL_ENDED"], DialogOptions.YesNo, 500, OnTrialModeDialog);
    }

    private void OnTrialModeDialog(DialogResult result, PlayerIndex whoPressed)
    {
      // Any answer other than Yes leaves the stage; after TryBuy, a game still in trial gets the
      // dialog again from MainLoop.
      if (result == DialogResult.YesButton)
        PlatformInterface.Instance.TryBuy(whoPressed, pauseLayout);
      else ForceExit();
    }

    private bool OnResume(Group group, PlayerIndex whoPressed)
    {
      Resume();
      return true;
    }

    void OnRetry(Quasar.GUI.Controls.GroupControls.Button button, PlayerIndex whoPressed)
    {
      stage.RetryRound();
    }

    /// <summary>
    /// Refuses to resume while a trial pause is active and the guide is visible. Otherwise it
    /// clears the input lock set when Start paused the game.
    /// </summary>
    void Resume()
    {
      if (trialCausedPause && PlatformInterface.Instance.IsGuideVisible)
        return;
      
      trialCausedPause = false;
      InputManager.ClearForcedPlayerIndex();
      stage.Resume();
    }

    bool OnResume(Layout layout, PlayerIndex whoPressed)
    {
      Resume();

      return true;
    }

    void OnResume(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
    {
      Resume();
    }

    public override void InitSection()
    {
      base.InitSection();
    }

    /// <summary>
    /// The stage scene is created first because the 2D scene and the HUD take its cameras.
    /// </summary>
    public void InitScenes()
    {
      stageScene = new StageScene(stage);
      AddScene(stageScene, true);

      stage2DScene = new Stage2DScene(stage, stageScene.Camera);
      AddScene(stage2DScene);

      HUDScene = new HUDScene(stage);
      HUDScene.StageCamera = stageScene.GameCamera;
      HUDScene.OnRoundDetailsConfirm += HUDScene_OnRoundDetailsConfirm;
      HUDScene.OnRoundResultsConfirm += HUDScene_OnRoundResultsConfirm;
      AddScene(HUDScene);

      layoutScene = new LayoutScene(pauseLayout);
      AddScene(layoutScene);
    }

    void HUDScene_OnRoundDetailsConfirm()
    {
      stage.StartRound();
    }

    void HUDScene_OnRoundResultsConfirm(HUDScene.EFinishAction action)
    {
      // NextLevel and Retry go through the arcade game data; any other action leaves the stage.
      if (action == HUDScene.EFinishAction.NextLevel)
        ((ArcadeGameData)GameManager.CurrentGame).NextRound();
      else 
        if (action == HUDScene.EFinishAction.Retry)
          ((ArcadeGameData)GameManager.CurrentGame).RetryRound();
        else ForceExit();
    }


    #region

    RenderPass2D sceneRenderPass;
    BlurRenderProcess blurRenderProcess;
    #endregion

    public void InitRenderProcesses()
    {
      initRenderProcesses();
    }

    protected override void initScenes()
    {
    }

    protected override void initRenderProcesses()
    {
      // Shared pass from the game, cleared so sources from an earlier stage are dropped; Dispose
      // clears it again.
      sceneRenderPass = FiringRangeGame.AntialiasPass;
      sceneRenderPass.Clear();
      sceneRenderPass.MustClearColor = true;
      sceneRenderPass.BackgroundColor = Color.Gray;
      sceneRenderPass.MustClearDepth = true;
      sceneRenderPass.addSource(stageScene);
      // The 2D scene is drawn over the 3D scene in the same pass.
      sceneRenderPass.addSource(stage2DScene, SimpleSorter.Instance);

      AddExtraRenderProcess(new RenderProcess(sceneRenderPass));

      // The blur reads the antialias target and writes into its own new target, which FinalScene
      // samples.
      blurRenderProcess = new BlurRenderProcess(sceneRenderPass.RenderTarget);
      blurRenderProcess.SetRenderTarget(RenderPass2D.CreateRenderTarget(), true);

      AddExtraRenderProcess(blurRenderProcess);

      finalPP = new FinalScene(stageScene.Camera, blurRenderProcess.RenderTarget, this.stage);
      AddScene(finalPP);

      // Assigns the base field; MainRenderPass below reads it back.
      mainRenderPass = new RenderPass2D(false);
      MainRenderPass.addSource(finalPP, SimpleSorter.Instance);
      MainRenderPass.addSource(HUDScene, SimpleSorter.Instance);
      MainRenderPass.addSource(layoutScene, SimpleSorter.Instance);
    }

    void OnExit(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
    {
      pauseLayout.ShowDialog(LanguageExtender.Translate("EXIT"), LanguageExtender.Translate("EXIT_STAGE_PROMPT"), DialogOptions.YesNo, OnExitConfirm);
    }

    void OnExitConfirm(DialogResult result, PlayerIndex whoPressed)
    {
      if (result == DialogResult.YesButton)
      {
        ForceExit();
      }
    }

    /// <summary>
    /// Finishes the stage in the game data, then sets the next section to the main menu.
    /// </summary>
    private void ForceExit()
    {
      InputManager.ClearForcedPlayerIndex();
      GameManager.CurrentGame.FinishStage();
      Finish(HUDScene.EFinishAction.Exit);
    }

    private void OnStageFinished(GameData data)
    {
      if (data == null)
        return;

      XACTJukebox.Instance.Stop();
    }

    private void OnRoundPrepared(FiringRange.Logic.Stage.Stage stage)
    {
      HUDScene.ShowRoundDetails();
    }
    
    /// <summary>
    /// Only chooses the next section id; Retry and NextLevel both lead to Loading.
    /// </summary>
    private void Finish(HUDScene.EFinishAction action)
    {
      switch (action)
      {
        case HUDScene.EFinishAction.Exit:
          ((BaseGame)Engine.Game).NextGameSectionId = ExtendedGameState.MainMenu;
          break;
        case HUDScene.EFinishAction.Retry:
          ((BaseGame)Engine.Game).NextGameSectionId = ExtendedGameState.Loading;
          break;
        case HUDScene.EFinishAction.NextLevel:
          ((BaseGame)Engine.Game).NextGameSectionId = ExtendedGameState.Loading;
          break;
        default:
          break;
      }
    }

    public override void MainLoop()
    {
      // Presence alternates every 5000 timer units, e.g. totals 0–4999 show the score and
      // 5000–9999 the round.
      if ((DefaultTimer.TotalTime/5000) % 2 == 0)
        Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.StageScore, stage.TargetManager.RoundScore);
      else Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.StageRound, stage.TargetManager.CurrentRound + 1);

      GameManager.CurrentGame.Update();

      HUDScene.Enabled = !stage.IsPaused;
      // Damps the blur toward 0 while playable and toward 2 otherwise, so it eases in and out over
      // frames.
      blurRenderProcess.Blur = GameMath.Damping(blurRenderProcess.Blur, stage.IsInPlayableState ? 0 : 2, 0.95f);

      switch (stage.StageState)
      {
        case FiringRange.Logic.Stage.StageState.Paused:
          XACTJukebox.Instance.Volume = 0.5f;
          
          // A pause caused by the guide ends by itself once the guide closes; that frame the pause
          // menu gets no update.
          if (guideCausedPause && !PlatformInterface.Instance.IsGuideVisible)
          {
            guideCausedPause = false;
            Resume();
          }
          else 
            pauseLayout.Update();

          // Tried on every paused frame until the dialog can be shown.
          if (trialCausedPause && PlatformInterface.Instance.IsTrial && !pauseLayout.IsDialogShown)
            ShowTrialDialog();

          break;

        default:
          XACTJukebox.Instance.Volume = 1;
          FiringRange.Logic.Stage.Player player = stage.Player;

          // A lost controller pauses with guideCausedPause cleared, so play waits for the player
          // to resume.
          if (!Gamepad.Instance(player.Owner).Connected)
          {
            guideCausedPause = false;
            stage.Pause();
          }

          if (InputManager.MenuStart(player.Owner))
          {
            guideCausedPause = false;
            // Locks menu input to the player who pressed Start; Resume and ForceExit clear the
            // lock.
            InputManager.SetForcedPlayerIndex(player.Owner);
            stage.Pause();
          }

          // Checked last, so the guide marks the pause as its own even if Start or a lost
          // controller also paused this frame.
          if (PlatformInterface.Instance.IsGuideVisible)
          {
            guideCausedPause = true;
            stage.Pause();
          }

          break;
      }

      // The pause layout scene is enabled only while the stage is paused.
      layoutScene.Enabled = stage.IsPaused;
    }

    bool guideCausedPause = false;

    /// <summary>
    /// Undoes the constructor's setup: saving back on, music reset and game event handlers removed.
    /// </summary>
    public override void Dispose()
    {
      StorageManager.Instance.SaveEnabled = true;
      XACTJukebox.Instance.Volume = 1;
      XACTJukebox.Instance.Stop();

      if (GameManager.CurrentGame != null)
      {
        GameManager.CurrentGame.OnStageFinished -= OnStageFinished;
        ((ArcadeGameData)GameManager.CurrentGame).OnRoundEnded -= OnRoundEnded;
      }

      if (stageScene != null)
        stageScene.Dispose();
      stageScene = null;

      if (HUDScene != null)
        HUDScene.Dispose();

      // Clears the shared pass so it keeps no references to this stage's scenes.
      FiringRangeGame.AntialiasPass.Clear();

      HUDScene = null;

      stage = null;

      base.Dispose();

      // The second Collect reclaims objects whose finalizers ran during the wait.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();
    }
  }
}
