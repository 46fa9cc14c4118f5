/*
 * Keeps the arcade setup and returns a new ArcadeGameData built from itself each time
 * DoPrepareNextRound is called, so that object's counters start fresh.
 */
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange.Logic.Mode.Arcade
{
    class ArcadePersistentGameData : SimplePersistentGameData<ArcadeGameSetup>
    {
        ArcadeGameSetup setup;

        public ArcadeGameSetup Setup { get { return setup; } }

        public ArcadePersistentGameData(ArcadeGameSetup setup)
            : base(setup)
        {
            this.setup = setup;
        }

        protected override GameData DoPrepareNextRound()
        {
            return new ArcadeGameData(this);
        }

        public void LevelPassed()
        {
        }

        public void LostGame()
        {
        }
    }
}
