/*
 * Sets up a single-player arcade game for one controller and supplies arcade persistent data built
 * from this setup.
 */
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using FiringRange.Logic.Mode;
using FiringRange.Logic.Stage;

namespace FiringRange.Logic.Mode.Arcade
{
    class ArcadeGameSetup : SinglePlayerSetup<GameMode>
    {
        public ArcadeGameSetup(PlayerIndex playerIndex) : base(GameMode.Arcade, playerIndex) { }

        public override PersistentGameData SetupPersistentData()
        {
            return new ArcadePersistentGameData(this);
        }
    }
}
