/*
 * Holds the score manager's peer-to-peer switch as one bool item, default true, in the section
 * named by GAME_P2P. Gather copies the live GameScoreManager.EnableP2P into the item, and Apply
 * writes the item back.
 */
using Quasar.GameUtils.Config;

namespace FiringRange.Scores
{
    public class GameScoreConfig : ConfigSection
    {
        private const string GAME_P2P="Game_P2P";
        private const string P2P_SCORES_ENABLED = "P2P_Scores_Enabled";

        /// <summary>
        /// Reads and writes only the stored item; the score manager changes only when Apply runs.
        /// </summary>
        public bool P2PEnabled
        {
            get { return GetItem<bool>(P2P_SCORES_ENABLED).Value; }
            set { GetItem<bool>(P2P_SCORES_ENABLED).Value = value; }
        }

        public GameScoreConfig():base(GAME_P2P)
        {
            AddItem(ConfigParameter.CreateBoolParameter(P2P_SCORES_ENABLED,true));
            

        }
        protected override void Gather()
        {
            GetItem<bool>(P2P_SCORES_ENABLED).Value = Scores.GameScoreManager.EnableP2P;
            
        }

        public override void Apply()
        {
            Scores.GameScoreManager.EnableP2P = GetItem<bool>(P2P_SCORES_ENABLED).Value;
            
        }

        
    }
}
