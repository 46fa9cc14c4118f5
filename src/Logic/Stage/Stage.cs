/*
 * Runs one player's game as a state machine over rounds, owning the stage timer, a pooled list of
 * targets and a TargetManager that schedules them. After SetPlayer, StartGame or
 * NextRound/RetryRound enter RoundStarting, StartRound enters Playing and EndRound enters
 * RoundEnded. Pause and Resume toggle only between Playing and Paused, and FinishStage ends the
 * game. Update is the per-frame entry: it advances the timer and, while Playing, updates the
 * player, the targets and the manager. Targets report back through TargetBroken,
 * TargetTimeExceeded and TargetScore, and each outcome is published through the events.
 */
using System;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Logic;

namespace FiringRange.Logic.Stage
{

    class Stage:IStage, IDisposable, ICreator<Target>
    {
        public event Action<Stage> OnGameFinished;

        /// <summary>
        /// Only the methods below change the state, and only Pause and Resume check which state a
        /// transition starts from.
        /// </summary>
        StageState _state;

        public StageState StageState { get { return _state; } }

        public bool IsInPlayableState
        {
            get { return _state==StageState.Playing; }
        }

        
        public event Action<Stage> OnRoundPrepared; // The round is about to start
        public event Action<Stage> OnRoundEnded; // The round has ended

        public event Action<Stage> OnShotMissed;
        public event Action<Stage,Target> OnTargetTimeExceeded; // A target expired without being broken
        public event Action<Stage, Target> OnTargetSpawn; // A target spawned
        public event Action<Stage, Target> OnTargetRemoved; // A target was removed
        public event Action<Stage, Target, int, int> OnTargetScore; // A target gave you the given amount of points
        
        // A target has been shot and broken
        public event Action<Stage, Target, Vector3, bool> OnTargetBroken;
            
        /// <summary>
        /// Advances only in Update, by a fixed 0.035 per call, and is reset at each StartRound, so
        /// target spawn times and lifespans are measured on this clock.
        /// </summary>
        Timer stageTimer=new Timer();

        public Timer Timer { get { return stageTimer; } }
        

        LazyPooledReusableEntityList<Target> targets;
        public LazyPooledReusableEntityList<Target> Targets { get { return targets; } }

        TargetManager targetManager;
        public TargetManager TargetManager { get { return targetManager; } }

        Player player;
        public Player Player { get { return player; } }

        public Stage()
        {
            // The list is given this stage as its ICreator<Target>, so targets it builds come from
            // Create below and are bound to this stage. Flushed removals raise OnTargetRemoved
            // through the handler.
            targets = new LazyPooledReusableEntityList<Target>(this,20);
            targets.OnItemRemoved += targets_OnItemRemoved;

            targetManager=new TargetManager(this);
            
        }

        /// <summary>
        /// Must run before StartGame or any round method, since PrepareRound, StartRound, EndRound
        /// and UpdateElements all use player without a null check.
        /// </summary>
        public void SetPlayer(PlayerIndex playerIndex)
        {
            player = new Player(this, playerIndex);
        }

        public void StartGame()
        {
            NextRound();
           
        }

        public void NextRound()
        {
            targetManager.PrepareNextRound();

            PrepareRound();
        }

        public void RetryRound()
        {
            // Queues the leftover targets from the attempt before the manager replays the round;
            // they leave the list at the next RemovePendingEntities.
            targets.RemoveAllLater();
            targetManager.RetryRound();

            PrepareRound();
        }

        /// <summary>
        /// Shared tail of NextRound and RetryRound: the round is only prepared here, and the timer
        /// does not restart until StartRound.
        /// </summary>
        void PrepareRound()
        {
            player.PrepareRound();
            _state = StageState.RoundStarting;
             if (OnRoundPrepared != null)
                 OnRoundPrepared(this);
             
            
        }

        public void StartRound()
        {
            // Reset followed by Resume restarts the clock from zero and also clears any earlier
            // pause.
            stageTimer.Reset();
            stageTimer.Resume();

            targetManager.StartRound();

            player.StartRound();
            _state = StageState.Playing;
        }

        public void EndRound()
        {
            player.EndRound();
            _state = StageState.RoundEnded;
            // Targets are only queued here, so OnRoundEnded fires while they are still in the
            // list; the next Update flushes them.
            targets.RemoveAllLater();

            if (OnRoundEnded != null)
                OnRoundEnded(this);
        }
        

        public void Pause()
        {
            // Pausing outside Playing is ignored, so Resume can only ever return the stage to
            // Playing.
            if (_state != StageState.Playing)
                return;

            stageTimer.Pause();
            _state = StageState.Paused;
        }


        public void Resume()
        {
            if (_state != StageState.Paused)
                return;

            stageTimer.Resume();
            _state = StageState.Playing;
        }

        public bool IsPaused { get { return _state == StageState.Paused; } }
        public bool IsFinished { get { return _state == StageState.Finished; } }

        public void Update()
        {
            // The clock also runs in RoundStarting, RoundEnded and Finished; only Paused stops it.
            if (_state!=StageState.Paused)
                stageTimer.Clock(0.035f);

            // Flushes queued removals in every state, so targets cleared by EndRound or RetryRound
            // leave the list even while no round is playing.
            RemovePendingEntities();

            
            switch (StageState)
            {
                case StageState.Playing:
                    UpdateElements();
                    break;

                case StageState.RoundStarting:
                case StageState.RoundEnded:
                case StageState.Finished:
                case StageState.Paused:
                    break;
                
            }
        }

        void UpdateElements()
        {
            player.Update();
            
            // Update all the moving elements first
            foreach (var target in targets)
                target.Update();

            targetManager.Update();

            // Removals requested during the updates above were only queued, so the foreach did not
            // change the list; they are flushed here in the same frame.
            RemovePendingEntities();
        }

        public void SpawnTarget(Vector3 position,Vector3 speed,  Target.TargetSize size, int lifespan,int slot)
        {
            // Takes a Target from the pooled list, built by Create when needed, and reinitializes
            // it, so a reused instance gets a fresh position, speed, size, lifespan and slot.
            var target = targets.FetchAndAdd();

            var initParams = new Target.TargetSpawnParameters
                                 {
                                     Position = position, Speed = speed, Slot = slot, Size = size,
                                     Lifespan = lifespan
                                 };

            target.Init(ref initParams);

            if (OnTargetSpawn != null)
                OnTargetSpawn(this, target);
        }

        // Called by Targets
        public void TargetScore(Target target, int baseScore, int multiplier)
        {
            if (OnTargetScore != null)
                OnTargetScore(this,target,baseScore,multiplier);
        }

        public void TargetBroken(Target target, Vector3 hitPoint, bool bullseye)
        {
            // The broken target stays in the list until the next flush, and it is still enumerated
            // until then.
            targets.RemoveLater(target);

            if (OnTargetBroken != null)
                OnTargetBroken(this,target,hitPoint,bullseye);
        }

        public void TargetTimeExceeded(Target target)
        {
            targets.RemoveLater(target);
            if (OnTargetTimeExceeded != null)
                OnTargetTimeExceeded(this, target);
        }


        /// <summary>
        /// Raised by the list as each queued removal is flushed, so OnTargetRemoved comes after
        /// OnTargetBroken or OnTargetTimeExceeded rather than together with it.
        /// </summary>
        void targets_OnItemRemoved(Target target)
        {

            if (OnTargetRemoved != null)
                OnTargetRemoved(this,target);
        }

        public void ShotMissed()
        {

            if (OnShotMissed != null)
                OnShotMissed(this);
        }

        void RemovePendingEntities()
        {
            targets.RemovePending();
            
        }

        /// <summary>
        /// Stage and world coordinates coincide, so the components are copied unchanged.
        /// </summary>
        public static Vector3 WorldPosition(Vector3 stagePosition)
        {
            return new Vector3(stagePosition.X, stagePosition.Y, stagePosition.Z);
        }

        /// <summary>
        /// This method is called when the game is finished.
        /// Call Dispose on the Stage object after calling this
        /// </summary>
        public void FinishStage()
        {
            _state = StageState.Finished;
            if (OnGameFinished!=null)
                OnGameFinished(this);   
        }

        ~Stage()
        {
            Dispose();
        }

        #region IDisposable Members

        /// <summary>
        /// Flushes queued removals, drops the timer and marks the stage Finished. After this, Timer
        /// returns null. The finalizer also calls this method.
        /// </summary>
        public void Dispose()
        {
            RemovePendingEntities();
            stageTimer = null;

            _state = StageState.Finished;
        }

        #endregion

        #region ICreator<Target> Members

        /// <summary>
        /// Called through ICreator&lt;Target&gt; by the pooled list to build a new target bound to
        /// this stage.
        /// </summary>
        public Target Create()
        {
            return new Target(this);
        }

        #endregion
    }
}
