/*
 * Builds a settings menu of seven selectors in the "MainMenuGroup" group and fills each one from
 * the current audio, config and player values. Volume changes take effect as soon as a selector
 * changes. Vibration, P2P, sensitivity and axis inversion are applied only by Apply, which then
 * saves the config. Every cancel or selector interaction routes through GoBack, so leaving the
 * screen always applies before switching sections.
 */
using System;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements.GroupControls;
using Quasar.Scenes;
using Quasar.GUI.Elements;
using Quasar.GUI.Controls;
using Quasar.Input;
using Microsoft.Xna.Framework;
using Quasar.Language;

namespace FiringRange.Sections
{
	/// <summary>
	/// Settings screen reached from the pause menu; every way out goes through GoBack, which
	/// applies and saves the selectors before switching to the extras section.
	/// </summary>
	class SettingsSection : GUISection
	{
		Selector audioSelector;
		Selector musicSelector;
		Selector vibrationSelector;
        Selector p2pSelector;
		Selector sensitivitySelector;
        Selector invertVerticalSelector;
        Selector invertHorizontalSelector;

		public SettingsSection()
			:
			base(ExtendedGameState.Settings, new Layout("", LanguageManager.Texts["SETTINGS_TITLE"], FiringRange.Template.ExtendedGameTemplate.Template))
		{
			Group g = new Group(Layout);
			// This id selects the menu layout and the menu item visuals registered by the extended
			// game template.
			g.SetId("MainMenuGroup");

			audioSelector = Layout.AddSelector(g, "Audio", "AUDIO_VOLUME".Translate(), false);
			musicSelector = Layout.AddSelector(g, "Music", "MUSIC_VOLUME_CAPS".Translate(), false);
			vibrationSelector = Layout.AddSelector(g, "Vibration", "VIBRATION_CAPS".Translate(), true);
            p2pSelector = Layout.AddSelector(g, "P2P", "P2P_SCORES_CAPS".Translate(), true);
			sensitivitySelector = Layout.AddSelector(g, "Sensitivity", "SENSITIVITY".Translate(), false);
            invertVerticalSelector = Layout.AddSelector(g, "InvertVertical", "INVERT_VERTICAL_AXIS".Translate(), true);
            // The last argument to AddSelector is true for the on/off selectors and false for the
            // 0–10 scales.
            invertHorizontalSelector = Layout.AddSelector(g, "InvertHorizontal", "INVERT_HORIZONTAL_AXIS".Translate(), true);


			g.OnCancel += OnCancel;
			Layout.AddControl(g);
           
			// The Fill methods need the selectors created above, and they set each current option
			// from the live settings, so the menu opens on the current values.
			FillVolumes();
			FillVibration();
			FillP2P();
			FillSensitivity();

			// Cancel is hooked on both the group and the layout, and both handlers go back through
			// GoBack.
			Layout.OnCancel += OnCancel;
			ButtonInstructions instructions = new ButtonInstructions(Layout);
			instructions.AddInstructions(InputManager.MenuInputCodes.OKey, "OK".Translate());
			instructions.AddInstructions(InputManager.MenuInputCodes.BackKey, "BACK".Translate());
			Layout.AddControl(instructions);
		}



		private void OnGraphicsClick(Quasar.GUI.Controls.GroupControls.Button buttonPressed, Microsoft.Xna.Framework.PlayerIndex whoPressed)
		{
			Apply();
			Quasar.GameUtils.Game.BaseGame.Instance.NextGameSectionId = ExtendedGameState.GraphicsSettings;
		}

		private void FillVibration()
		{
			vibrationSelector.OnInteraction += OnCancel;
			vibrationSelector.OnChange += OnVibrationChange;
			vibrationSelector.addOption(0, LanguageManager.Texts["OFF"]);
			vibrationSelector.addOption(1, LanguageManager.Texts["ON"]);
			// Option 1 means on and option 0 means off; Apply reads the choice back as
			// CurrentOption == 1.
			vibrationSelector.CurrentOption = Config.GameConfig.VibrationEnabled ? 1 : 0;
		}

		private void FillP2P()
		{
            p2pSelector.OnInteraction += OnCancel;
            p2pSelector.addOption(0, LanguageManager.Texts["OFF"]);
            p2pSelector.addOption(1, LanguageManager.Texts["ON"]);
            p2pSelector.CurrentOption = Config.GameConfig.P2PEnabled ? 1 : 0; 
            
		}

		

		private void FillSensitivity()
		{
			// Eleven options, 0 to 10, labelled 1 to 11. A sensitivity of 0.5 rounds to option 5,
			// which is shown as "6", and Apply turns option 5 back into 0.5.
			for (int i = 0; i <= 10; ++i)
				sensitivitySelector.addOption(i, (i + 1).ToString());
			sensitivitySelector.OnInteraction += OnCancel;
			sensitivitySelector.CurrentOption = (int)Math.Round(Logic.Stage.Player.Sensitivity * 10);
            invertHorizontalSelector.OnInteraction += OnCancel;
            invertVerticalSelector.OnInteraction += OnCancel;

            invertHorizontalSelector.addOption(0, LanguageManager.Texts["OFF"]);
            invertHorizontalSelector.addOption(1, LanguageManager.Texts["ON"]);
            invertVerticalSelector.addOption(0, LanguageManager.Texts["OFF"]);
            invertVerticalSelector.addOption(1, LanguageManager.Texts["ON"]);

            invertHorizontalSelector.CurrentOption = Config.GameConfig.InvertHorizontal?1:0;
            invertVerticalSelector.CurrentOption = Config.GameConfig.InvertVertical?1:0; 
		}

		void OnVibrationChange(Selector selectorChanged, int selection, string value)
		{
			// A test vibration is sent only when the option is switched on and exactly one player
			// is active, so it is clear which pad to use.
			if (selection == 1 && InputManager.PlayerIndices.Count == 1)
				Gamepad.Instance(InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
		}

		void FillVolumes()
		{
			this.audioSelector.OnInteraction += OnCancel;
			this.musicSelector.OnInteraction += OnCancel;

			// Option i stands for volume i×0.1. For example, a sound volume of 0.7 becomes option
			// 7, labelled "70%".
			for (int i = 0; i <= 10; ++i)
			{
				this.audioSelector.addOption(i, (i * 10).ToString() + "%");
				this.musicSelector.addOption(i, (i * 10).ToString() + "%");
			}

			audioSelector.CurrentOption = (int)Math.Round(Quasar.Audio.SoundVolume * 10);
			musicSelector.CurrentOption = (int)Math.Round(Quasar.Audio.MusicVolume * 10);

			// The change handlers are attached after CurrentOption is set, so the initial
			// selection does not write the volume back.
			audioSelector.OnChange += SetAudioVolume;
			musicSelector.OnChange += SetMusicVolume;
		}


		void SetAudioVolume(Selector selectorChanged, int selection, string value)
		{
			Quasar.Audio.SoundVolume = selection * 0.1f;
		}

		void SetMusicVolume(Selector selectorChanged, int selection, string value)
		{
			Quasar.Audio.MusicVolume = selection * 0.1f;
			// The jukebox is told to refresh so the music already playing picks up the new volume
			// at once.
			Quasar.GameUtils.Audio.XACTJukebox.Instance.UpdateVolume();
		}

		void OnCancel(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
		{
			GoBack();
		}

		/// <summary>
		/// Returning true reports the cancel as handled by this section.
		/// </summary>
		bool OnCancel(Group g, PlayerIndex whoPressed)
		{
			GoBack();
			return true;
		}

		bool OnCancel(Quasar.GUI.Layout g, PlayerIndex whoPressed)
		{
			GoBack();
			return true;
		}

		void Apply()
		{
			// All values are read from the selectors at the moment Apply runs, then saved in one
			// call.
			Gamepad.VibrationEnabled = vibrationSelector.CurrentOption == 1;
            Scores.GameScoreManager.EnableP2P = p2pSelector.CurrentOption == 1;
			Logic.Stage.Player.Sensitivity = sensitivitySelector.CurrentOption * 0.1f;
            Logic.Stage.Player.InvertVertical = invertVerticalSelector.CurrentOption == 1;
            Logic.Stage.Player.InvertHorizontal = invertHorizontalSelector.CurrentOption == 1;
            Config.GameConfig.SaveConfig();
		}

		void GoBack()
		{
			Apply();
			// GoBack always leads to the extras section, whichever control triggered it.
			Quasar.GameUtils.Game.BaseGame.Instance.NextGameSectionId = ExtendedGameState.Extras;
		}

		public override void MainLoop()
		{
			Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.Customizing);
			base.MainLoop();
		}
	}
}
