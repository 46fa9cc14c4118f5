// Stand-in for part of the Quasar engine: game flow (setup, persistent data, per-round game data,
// stage loading) in Quasar.GameUtils.Logic.Mode, and the reusable entity interface.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Logic
{
    /// <summary>An entity kept in a pool: Release() hands it back.</summary>
    public interface IReusableEntity
    {
        bool Released { get; }

        void Release();
    }
}

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>What the game-flow stand-in calls on a stage.</summary>
    public interface IStage
    {
        void Update();

        void FinishStage();
    }

    public interface IStageLoader
    {
        IStage LoadStage();
    }

    /// <summary>
    /// The current setup and game. StartGame makes the setup's persistent data and takes its next
    /// round as CurrentGame; Clear forgets both.
    /// </summary>
    public static class GameManager
    {
        static PersistentGameData persistentData;

        public static GameSetup CurrentSetup { get; private set; }

        public static GameData CurrentGame { get; private set; }

        public static void SetSetup(GameSetup setup)
        {
            CurrentSetup = setup;
        }

        public static void StartGame()
        {
            persistentData = CurrentSetup.SetupPersistentData();
            CurrentGame = persistentData.PrepareNextRound();
        }

        public static void Clear()
        {
            persistentData = null;
            CurrentSetup = null;
            CurrentGame = null;
        }
    }

    public abstract class GameSetup
    {
        protected GameSetup(List<PlayerIndex> playerIndices)
        {
            PlayerIndices = playerIndices;
        }

        public List<PlayerIndex> PlayerIndices { get; private set; }

        public abstract PersistentGameData SetupPersistentData();
    }

    public abstract class SinglePlayerSetup<TMode> : GameSetup
    {
        protected SinglePlayerSetup(TMode mode, PlayerIndex player)
            : base(new List<PlayerIndex> { player })
        {
            PlayerIndex = player;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }

    /// <summary>Lives for a whole game; makes the game data of each round.</summary>
    public abstract class PersistentGameData
    {
        internal GameData PrepareNextRound()
        {
            return DoPrepareNextRound();
        }

        protected abstract GameData DoPrepareNextRound();
    }

    /// <summary>Persistent data for a given setup type (the derived class keeps the setup).</summary>
    public abstract class SimplePersistentGameData<TSetup> : PersistentGameData where TSetup : GameSetup
    {
        protected SimplePersistentGameData(TSetup setup)
        {
        }
    }

    /// <summary>
    /// One round's game. LoadStage runs PrepareNextStage, then DoLoadStage; Update and FinishStage are
    /// driven by the section that shows the game.
    /// </summary>
    public class GameData
    {
        protected PersistentGameData persistentData;

        public event Action<GameData> OnStageFinished;

        /// <summary>PrepareNextStage(), then the stage DoLoadStage() gives, which is returned.</summary>
        public IStage LoadStage()
        {
            PrepareNextStage();
            IStage loaded = DoLoadStage();
            KeepLoadedStage(loaded);
            return loaded;
        }

        internal virtual void KeepLoadedStage(IStage loaded)
        {
        }

        public virtual void PrepareNextStage()
        {
        }

        protected virtual IStage DoLoadStage()
        {
            return null;
        }

        public virtual void Update()
        {
        }

        /// <summary>Raises OnStageFinished.</summary>
        public virtual void FinishStage()
        {
            if (OnStageFinished != null)
                OnStageFinished(this);
        }
    }

    public class BaseGameData<TStage> : GameData where TStage : class, IStage
    {
        readonly IStageLoader loader;

        public BaseGameData(PersistentGameData data, IStageLoader loader)
        {
            this.persistentData = data;
            this.loader = loader;
        }

        /// <summary>The stage the last LoadStage gave (not disposed when the stage finishes).</summary>
        public TStage Stage { get; private set; }

        internal override void KeepLoadedStage(IStage loaded)
        {
            Stage = loaded as TStage;
        }

        protected override IStage DoLoadStage()
        {
            return loader.LoadStage();
        }

        public override void Update()
        {
            if (Stage != null)
                Stage.Update();
            base.Update();
        }

        /// <summary>The stage's FinishStage, then OnStageFinished.</summary>
        public override void FinishStage()
        {
            if (Stage != null)
                Stage.FinishStage();
            base.FinishStage();
        }
    }
}
