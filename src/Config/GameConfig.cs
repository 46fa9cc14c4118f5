/*
 * Keeps one shared configuration object, created when the class is first used, that registers a
 * general section, a score section and a sensitivity section with its ConfigFile base under the
 * names config.xml and Config. The static properties read and write straight through to those
 * section objects, so callers never handle the instance themselves. SaveConfig and LoadConfig hand
 * persistence of the same instance to the base class.
 */
using FiringRange.Scores;
using Quasar.GameUtils.Config;

namespace FiringRange.Config {
    /// <summary>
    /// Singleton that holds requested information about the Game Configuration
    /// </summary>
    internal class GameConfig : ConfigFile{

        /// <summary>
        /// Built by the static initializer, so the three sections already exist before any static
        /// property, SaveConfig or LoadConfig call reaches them.
        /// </summary>
        private static GameConfig instance = new GameConfig();
        
        public static GameConfig Instance => instance;
        
        private GeneralConfigSection generalConfig;
        private GameScoreConfig p2pConfig;
        private SensitivityConfig sensitivityConfig;

        public GameConfig() : base("config.xml", "Config") {
            this.generalConfig = new GeneralConfigSection(0.8f, 0.5f);
            AddItem(this.generalConfig);
            this.p2pConfig = new GameScoreConfig();
            AddItem(this.p2pConfig);
            this.sensitivityConfig = new SensitivityConfig();
            AddItem(this.sensitivityConfig);
        }
        
        public static bool VibrationEnabled {
            get => instance.generalConfig.VibrationEnabled;
            set => instance.generalConfig.VibrationEnabled = value;
        }

        /// <summary>
        /// P2PEnabled is stored in the score section, not in the general section that holds
        /// vibration.
        /// </summary>
        public static bool P2PEnabled {
            get => instance.p2pConfig.P2PEnabled;
            set => instance.p2pConfig.P2PEnabled = value;
        }

        public static float Sensitivity {
            get => instance.sensitivityConfig.Sensitivity;
            set => instance.sensitivityConfig.Sensitivity = value;
        }
        
        public static bool InvertHorizontal {
            get => instance.sensitivityConfig.InvertHorizontal;
            set => instance.sensitivityConfig.InvertHorizontal = value;
        }
        
        public static bool InvertVertical {
            get => instance.sensitivityConfig.InvertVertical;
            set => instance.sensitivityConfig.InvertVertical = value;
        }        
        
        public static void SaveConfig() {
            instance.Save();
        }
        
        /// <summary>
        /// Loading goes through the same instance whose sections the static properties read.
        /// </summary>
        public static void LoadConfig() {
            instance.Load();
        }
    }
}
