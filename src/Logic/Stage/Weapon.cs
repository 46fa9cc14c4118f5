/*
 * Models a player's weapon as a timed state machine. Shoot moves it from Ready to Shooting and
 * spends a bullet, and Reload moves it from Ready or Shooting to Reloading. Update, called each
 * frame, returns it to Ready once the stage timer shows that the type's shoot or reload time has
 * passed, and refills the clip after a reload. Per-type figures such as clip size, timings, sway
 * and zoom come from GameGlobals keyed by the weapon type, which Reset takes from the current
 * round.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using FiringRange.Logic.Mode.Arcade;
using Quasar.GUI.Particles;
using Quasar.Textures;
using Quasar.Scrolls;
using Quasar.Language;

namespace FiringRange.Logic.Stage
{
	class Weapon
	{
		#region Enums

		public enum WeaponTypes
		{
			Pistol = 0,
			SMG = 1,
			AssaultRifle = 2,
            /// <summary>
            /// Count is not a weapon; it gives the number of types listed above it.
            /// </summary>
            Count = 3
		}

		public enum WeaponState
		{
			Ready = 0,
			Shooting = 1,
			Reloading = 2,
		}

		#endregion Enums

		#region Custom Events

		public event Action<Weapon> OnWeaponShoot;
        public event Action<Weapon> OnWeaponReload;

		#endregion Custom Events


		#region Initialization
		#endregion Initialization

		#region Fields

		WeaponTypes weaponType;
		
		WeaponState state;

		int remainingBullets;

		Player player;
		#endregion Fields

		#region Properties

		public WeaponTypes WeaponType
		{
			get { return weaponType; }
		}

		public WeaponState State
		{
			get { return state; }
		}

		public int ClipSize
		{
			get { return GameGlobals.WeaponClipSize(weaponType); }
		}

		public int ReloadTime
		{
			get { return GameGlobals.WeaponReloadTime(weaponType); }
		}

		public int ShootTime
		{
			get { return GameGlobals.WeaponShootTime(weaponType); }
		}

		public float Sway(bool isZoomed)
		{
			return GameGlobals.WeaponSway(weaponType, isZoomed);
		}

		public float ZoomFactor
		{
			get { return GameGlobals.WeaponZoomFactor(weaponType); }
		}

		public bool IsAutomatic
		{
			get { return GameGlobals.WeaponIsAutomatic(weaponType); }
		}

		public int RemainingBullets
		{
			get { return remainingBullets; }
		}

		public Player Player
		{
			get { return player; }
		}

		#endregion Properties

		#region Constructors
		public Weapon(Player player)
		{
			this.player = player;
		}
		#endregion Constructors

		#region Logic

        long reloadStartTime;
        long lastShootTime;

        int reloads;

		public long ReloadStartTime
		{
			get { return reloadStartTime; }
		}

        public int Reloads
        {
            get { return reloads; }
        }

		/// <summary>
		/// Calls made while already reloading are ignored, so they neither restart the timer nor
		/// count again; Reloads and OnWeaponReload advance once per accepted reload.
		/// </summary>
		public void Reload()
		{
			if (state == WeaponState.Ready || state == WeaponState.Shooting)
			{
                reloads++;
                if (OnWeaponReload != null)
                    OnWeaponReload(this);

				reloadStartTime = player.Stage.Timer.TotalTime;
				state = WeaponState.Reloading;
			}
		}

		/// <summary>
		/// OnWeaponShoot fires whenever the weapon is Ready, even with an empty clip, where Shoot
		/// then returns false; true means a bullet was spent and the shot cooldown began.
		/// </summary>
		public bool Shoot()
		{
			if (state == WeaponState.Ready)
			{
				if (OnWeaponShoot != null)
					OnWeaponShoot(this);

				if (remainingBullets > 0)
				{
					remainingBullets--;
					lastShootTime = player.Stage.Timer.TotalTime;
					state = WeaponState.Shooting;
					return true;
				}
			}
			return false;
		}

		private void EndShoot()
		{
			state = WeaponState.Ready;
		}

		private void EndReload()
		{
			remainingBullets = ClipSize;
			state = WeaponState.Ready;
		}

		/// <summary>
		/// Call at the start of a round: it reads the round's weapon type before refilling the
		/// clip, because ClipSize depends on that type.
		/// </summary>
		public void Reset()
		{
            weaponType = player.Stage.TargetManager.CurrentRoundDescription.Weapon;

            lastShootTime = 0;
            reloads = 0;

			remainingBullets = ClipSize;
			state = WeaponState.Ready;
		}

		public void Update()
		{
			switch (state)
			{
				case WeaponState.Shooting:
					if (player.Stage.Timer.TimeSince(lastShootTime) >= ShootTime)
					{
						EndShoot();
					}
					break;
				case WeaponState.Reloading:
					// Example: with a reload time of 1500, a reload begun at total time 4000
					// completes on the first Update where the timer reads 5500 or later.
					if (player.Stage.Timer.TimeSince(reloadStartTime) >= ReloadTime)
					{
						EndReload();
					}
					break;
			}
		}


		/// <summary>
		/// Any value not listed, including Count, falls back to the pistol text.
		/// </summary>
		public static string GetTypeText(WeaponTypes weaponType)
		{
			switch (weaponType)
			{
				case WeaponTypes.Pistol:
						return LanguageExtender.Translate("PISTOL");
				case WeaponTypes.AssaultRifle:
						return LanguageExtender.Translate("ASSAULT_RIFLE");
				case WeaponTypes.SMG:
						return LanguageExtender.Translate("SMG");
				default:
						return LanguageExtender.Translate("PISTOL");
			}
		}

		#endregion Logic
	}
}
