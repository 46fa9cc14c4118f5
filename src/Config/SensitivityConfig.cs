/*
 * Stores the player's aim sensitivity and axis inversion as a config section, keeping three typed
 * items that mirror the static settings on Player. The constructor seeds the items from Player's
 * current values. Gather copies Player into the items, and Apply copies the items back into
 * Player, so the two work in opposite directions. The properties touch only the stored items, so a
 * value set through them does not reach Player until Apply runs.
 */
using Quasar.GameUtils.Config;
using Quasar.Global;

namespace FiringRange.Config
{
    using Logic.Stage;

    public class SensitivityConfig : ConfigSection
    {
        /// <summary>
        /// Section name handed to the base class.
        /// </summary>
        private const string GAME_SENSITIVITY = "Game_Sensitivity";

        /// <summary>
        /// Item keys: each one must match between AddItem in the constructor and every GetItem
        /// lookup.
        /// </summary>
        private const string SENSITIVITY = "Sensitivity";
        private const string INVERT_VERTICAL = "InvertVertical";
        private const string INVERT_HORIZONTAL = "InvertHorizontal";

        #region Properties
        public float Sensitivity
        {
            get
            {
                return GetItem<float>(SENSITIVITY).Value;
            }
            set
            {
                GetItem<float>(SENSITIVITY).Value = value;
            }
        }

        public bool InvertVertical
        {
            get
            {
                return GetItem<bool>(INVERT_VERTICAL).Value;
            }
            set
            {
                GetItem<bool>(INVERT_VERTICAL).Value = value;
            }
        }

        public bool InvertHorizontal
        {
            get
            {
                return GetItem<bool>(INVERT_HORIZONTAL).Value;
            }
            set
            {
                GetItem<bool>(INVERT_HORIZONTAL).Value = value;
            }
        }
        #endregion

        /// <summary>
        /// The items must be added here before any property, Gather or Apply looks them up by key.
        /// </summary>
        public SensitivityConfig()
            : base(GAME_SENSITIVITY)
        {
            AddItem(ConfigParameter.CreateFloatParameter(SENSITIVITY, Player.Sensitivity));
            AddItem(ConfigParameter.CreateBoolParameter(INVERT_VERTICAL, Player.InvertVertical));
            AddItem(ConfigParameter.CreateBoolParameter(INVERT_HORIZONTAL, Player.InvertHorizontal));
        }

        /// <summary>
        /// Overwrites the stored items with live Player values, discarding any values set through
        /// the properties that were not yet applied.
        /// </summary>
        protected override void Gather()
        {
            GetItem<float>(SENSITIVITY).Value = Player.Sensitivity;
            GetItem<bool>(INVERT_VERTICAL).Value = Player.InvertVertical;
            GetItem<bool>(INVERT_HORIZONTAL).Value = Player.InvertHorizontal;
        }

        public override void Apply()
        {
            Player.Sensitivity = GetItem<float>(SENSITIVITY).Value;
            Player.InvertVertical = GetItem<bool>(INVERT_VERTICAL).Value;
            Player.InvertHorizontal = GetItem<bool>(INVERT_HORIZONTAL).Value;
        }
    }
}
