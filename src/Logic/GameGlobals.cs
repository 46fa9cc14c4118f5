/*
 * Holds the game's tuning values: player eye position, round length and limits, aim and
 * sensitivity bounds, scoring figures, and target placement ranges and distances. Lookups map
 * target sizes to radii and weapon types to clip size, timings, sway and zoom. RoundDuration,
 * FastReflexesTime and the reload and shoot times are in milliseconds. Unlisted enum values fall
 * back to the pistol or standard figures, except in WeaponSway and WeaponZoomFactor, which return
 * 0.
 */
using Microsoft.Xna.Framework;

namespace FiringRange.Logic
{
    using Logic.Stage;

    internal static class GameGlobals
    {
        /// <summary>
        /// Eye position at the origin, raised 1.65 units on Y.
        /// </summary>
        public static readonly Vector3 PlayerPosition = new Vector3(0, 1.65f, 0);

        public const int Trial_MaxRound = 3;

        public const float TargetSlotDistance = 0.15f;

        /// <summary>
        /// 1 minute
        /// </summary>
        public const int RoundDuration = 60 * 1000;

        public const float ApproachDistance = 7.5f;

        /// <summary>
        /// Bounds only; nothing here clamps Player.Sensitivity to them.
        /// </summary>
        public const float MinSensitivity = 0.5f;
        public const float MaxSensitivity = 2.5f;

        public const float MaxXTurn = 0.85f;
        /// <summary>
        /// The minimum turn is derived from the maximum, so changing MaxXTurn keeps the range
        /// symmetric; the same holds for the Y pair.
        /// </summary>
        public const float MinXTurn = -MaxXTurn;

        public const float MaxYTurn = 0.25f;
        public const float MinYTurn = -MaxYTurn;

        //The scorings
        public const float Score_ComboFactor = 0.2f;
        /// <summary>
        /// Target scores lie between 500 and 1000; a missed target costs 1000, as much as the
        /// highest.
        /// </summary>
        public const int Score_MinTargetScore = 500;
        public const int Score_MaxTargetScore = 1000;
        public const int Score_TargetMissedPenalty = 1000;
        //500ms
        public const int FastReflexesTime = 500;

        public const float MinTargetYPos = 0.2f;
        public const float MaxTargetYPos = 2.6f;

        public const float MinTargetXPos = -5.5f;
        public const float MaxTargetXPos = 5.5f;

        /// <summary>
        /// Distances are negative and 10 units apart; far is the most negative.
        /// </summary>
        public const float TargetDistance_Far = -26f;
        public const float TargetDistance_Medium = -16f;
        public const float TargetDistance_Near = -6f;

        /// <summary>
        /// A standard target has radius 0.5 and a small one 0.25.
        /// </summary>
        public static float TargetRadius(Target.TargetSize size)
        {
            switch (size)
            {
                case Target.TargetSize.Standard:
                    return 0.5f;
                case Target.TargetSize.Small:
                    return 0.25f;
                default:
                    return 0.5f;
            }
        }

        /// <summary>
        /// Every case returns 0.1, so the bullseye covers 20% of a standard target's radius and 40%
        /// of a small one's.
        /// </summary>
        public static float BullseyeRadius(Target.TargetSize size)
        {
            switch (size)
            {
                case Target.TargetSize.Standard:
                    return 0.1f;
                case Target.TargetSize.Small:
                    return 0.1f;
                default:
                    return 0.1f;
            }
        }

        /// <summary>
        /// The pistol holds 8 rounds, the SMG 30 and the assault rifle 35.
        /// </summary>
        public static int WeaponClipSize(Weapon.WeaponTypes weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                    return 8;
                case Weapon.WeaponTypes.SMG:
                    return 30;
                case Weapon.WeaponTypes.AssaultRifle:
                    return 35;
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Reload times: 1000 ms for the pistol, 1500 for the SMG and 1750 for the assault rifle.
        /// </summary>
        public static int WeaponReloadTime(Weapon.WeaponTypes weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                    return 1000;
                case Weapon.WeaponTypes.SMG:
                    return 1500;
                case Weapon.WeaponTypes.AssaultRifle:
                    return 1750;
                default:
                    return 1000;
            }
        }

        /// <summary>
        /// Only the SMG and assault rifle are automatic; the pistol and unlisted types are not.
        /// </summary>
        public static bool WeaponIsAutomatic(Weapon.WeaponTypes weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.SMG:
                case Weapon.WeaponTypes.AssaultRifle:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Milliseconds between shots: the SMG's 125 ms allows 8 shots per second, and the pistol's
        /// 250 ms allows 4.
        /// </summary>
        public static int WeaponShootTime(Weapon.WeaponTypes weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                    return 250;
                case Weapon.WeaponTypes.SMG:
                    return 125;
                case Weapon.WeaponTypes.AssaultRifle:
                    return 175;
                default:
                    return 250;
            }
        }

        /// <summary>
        /// Zooming cuts sway to a third for the pistol and to half for the SMG and assault rifle.
        /// </summary>
        public static float WeaponSway(Weapon.WeaponTypes weaponType, bool isZoomed)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                    return isZoomed ? 0.005f : 0.015f;
                case Weapon.WeaponTypes.SMG:
                    return isZoomed ? 0.015f : 0.03f;
                case Weapon.WeaponTypes.AssaultRifle:
                    return isZoomed ? 0.005f : 0.01f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// The assault rifle zooms 2.2 times and the other two 1.25 times.
        /// </summary>
        public static float WeaponZoomFactor(Weapon.WeaponTypes weaponType)
        {
            switch (weaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                    return 1.25f;
                case Weapon.WeaponTypes.SMG:
                    return 1.25f;
                case Weapon.WeaponTypes.AssaultRifle:
                    return 2.2f;
                default:
                    return 0f;
            }
        }
    }
}
