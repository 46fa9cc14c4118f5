/*
 * Turns one controller's sticks and buttons into an aim angle and shots. Each Update eases zoom,
 * shapes the stick input, adds sway and recoil on top of the clamped base aim, updates the weapon,
 * then fires and handles reload. A shot casts a ray along the combined aim and breaks the nearest
 * target hit, or reports a miss to the stage. Sensitivity and the invert flags are static, so one
 * setting applies to every Player.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Quasar.Global;
using Microsoft.Xna.Framework.Audio;

namespace FiringRange.Logic.Stage {
    internal class Player {
        private static float sensitivity = 0.2f;
        private static bool invertHorizontal = false;
        private static bool invertVertical = false;
        public static float Sensitivity {
            get { 
                return sensitivity; 
            }
            set { 
                sensitivity = value; 
            }
        }

        public static bool InvertHorizontal {
            get {
                return invertHorizontal;
            }
            set {
                invertHorizontal = value;
            }
        }

        public static bool InvertVertical {
            get {
                return invertVertical;
            }
            set {
                invertVertical = value;
            }
        }
        private PlayerIndex owner;
        private Vector2 yawPitch;
        private Vector2 extraYawPitch = Vector2.Zero;

        private Vector2 rotateSpeed;

        private DefaultXboxGamepadGroup inputGroup;

        private Stage stage;
        private Weapon weapon;
        private bool isZoomed;
        private bool shootingAuto;

        private Vector2 swayVector = Vector2.Zero;
        private float currentSway;
        private float currentShootOffset;
        private float zoomFactor = 1;

        public PlayerIndex Owner {
            get { 
                return owner; 
            }
        }

        public Vector2 YawPitch {
            get { 
                return yawPitch + extraYawPitch; 
            }
        }

        public Vector2 RotateSpeed {
            get {
                return rotateSpeed;
            }
        }

        public Stage Stage {
            get {
                return stage;
            }
        }

        public Weapon Weapon {
            get {
                return weapon;
            }
        }

        public bool IsZoomed {
            get {
                return isZoomed;
            }
        }

        public float CurrentShootOffset {
            get {
                return currentShootOffset;
            }
        }
       
        public float ZoomFactor {
            get {
                return zoomFactor;
            }
        }

        public Player(Stage stage, PlayerIndex owner) {
            this.stage = stage;
            this.owner = owner;
            this.inputGroup = InputManager.Instance.CreateXboxGamepadGroup(owner);
            this.inputGroup.SetDeadZone(new Gamepad.DeadZoneSetting(Gamepad.DeadZoneTypes.Scaled, 0.2f, 0.15f));
            this.weapon = new Weapon(this);
        }

        public void StartRound() {
        }

        /// <summary>
        /// Clears auto fire so a trigger held at the end of one round does not keep firing in the
        /// next.
        /// </summary>
        public void PrepareRound() {
            this.weapon.Reset();
            this.shootingAuto = false;
        }

        public void EndRound() {
        }

        public void Update() {
            float targetZoom = 1;
            this.isZoomed = false;
            // Zoom needs the left trigger held and the weapon not reloading; zoomFactor then eases
            // toward the weapon zoom or back to 1.
            if (weapon.State != Weapon.WeaponState.Reloading && inputGroup.LeftTriggerState()) {
                targetZoom = weapon.ZoomFactor;
                this.isZoomed = true;
            }
            this.zoomFactor = GameMath.Damping(zoomFactor, targetZoom, 0.9f);
            // Both sticks add together, so either one aims. The length is capped at 1 and squared:
            // a half-deflected stick (0.5) gives 0.25, full deflection stays 1.
            Vector2 stick = inputGroup.Movement() + inputGroup.Aim();
            float stickLength = stick.Length();
            if (stickLength > 1)
                stickLength = 1;
            stickLength = (float)Math.Pow(Math.Abs(stickLength), 2) * Math.Sign(stickLength);
            stick = GameMath.VectorSetLength(stick, stickLength);
            float swayAmount = weapon.Sway(this.isZoomed);
            this.currentSway = GameMath.Damping(currentSway, swayAmount, 0.9f);
            // Sine waves at 0.9 and 0.7 per second on the two axes trace a shifting loop scaled by
            // the eased sway amount.
            this.swayVector = new Vector2(currentSway * (float)Math.Sin(0.9f * stage.Timer.TotalTimeSeconds), currentSway * (float)Math.Sin(0.7f * stage.Timer.TotalTimeSeconds));
            // Tested on the squared length: above 0.85 (raw about 0.922) gives 1.25x, above 0.7
            // (raw about 0.837) gives 1.125x.
            if (stickLength > 0.85)
                stick *= 1.25f;
            else if (stickLength > 0.7)
                stick *= 1.125f;
            if (invertHorizontal)
                stick.X *= -1;
            if (invertVertical)
                stick.Y *= -1;
            this.rotateSpeed = stick;
            // The setting is clamped to 0..1 and mapped between the global min and max; while
            // zoomed it is divided by the weapon zoom, so a zoom of 2 halves the turn rate.
            float currentSensitivity = GameMath.Interpolate(GameGlobals.MinSensitivity, GameGlobals.MaxSensitivity, GameMath.Clamp(0, 1, sensitivity));
            currentSensitivity /= isZoomed ? weapon.ZoomFactor : 1;
            // X is negated because a positive yaw turns left; the frame interval keeps the turn
            // rate independent of frame rate.
            yawPitch += new Vector2(-rotateSpeed.X,  rotateSpeed.Y) * currentSensitivity * stage.Timer.LastIntervalSeconds;
            // Only the base aim is clamped; sway and recoil are added afterwards, so YawPitch can
            // pass these limits.
            yawPitch.X = GameMath.Clamp(GameGlobals.MinXTurn, GameGlobals.MaxXTurn, yawPitch.X);
            yawPitch.Y = GameMath.Clamp(GameGlobals.MinYTurn, GameGlobals.MaxYTurn, yawPitch.Y);
            this.currentShootOffset = GameMath.Damping(currentShootOffset, 0, 0.9f);
            this.extraYawPitch = new Vector2(0, currentShootOffset) + this.swayVector;
            weapon.Update();
            // A new press fires once; on an automatic weapon it also starts auto fire, which keeps
            // calling TryShoot on later updates until both A and the right trigger are released,
            // and the weapon decides whether each call fires.
            if (inputGroup.ButtonA() || inputGroup.RightTrigger()) {
                if (weapon.IsAutomatic)
                    this.shootingAuto = true;
                TryShoot();
            }
            else if (shootingAuto) {
                TryShoot();
                if (!inputGroup.ButtonAState() && !inputGroup.RightTriggerState()) {
                    shootingAuto = false;
                }
            }
            // Vibrates during the first 250 of a reload and again from 350 before its end.
            if (weapon.State == Weapon.WeaponState.Reloading) {
                // Vibrar para la recarga
                if (stage.Timer.TimeSince(weapon.ReloadStartTime) <= 250)
                    Gamepad.Instance(owner).vibrateFor(0.4f, 0.4f, 150);
                else if (stage.Timer.TimeSince(weapon.ReloadStartTime) >= weapon.ReloadTime - 350)
                    Gamepad.Instance(owner).vibrateFor(0.4f, 0.4f, 150);
            }
            if (inputGroup.ButtonX()) {
                weapon.Reload();
            }
        }

        /// <summary>
        /// Recoil, rumble and the hit test happen only when the weapon accepts the shot; each
        /// accepted shot adds 0.025 of pitch, which decays in Update.
        /// </summary>
        private void TryShoot() {
            if (weapon.Shoot()) {
                this.currentShootOffset += 0.025f;
                Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 300);
                bool isHit = this.Shoot();
                if (!isHit) {
                    stage.ShotMissed();
                }
            }
        }

        /// <summary>
        /// The ray includes sway and recoil. The closest hit point wins; false when nothing is hit
        /// or Break returns false, and TryShoot then counts a miss.
        /// </summary>
        private bool Shoot() {
            Vector2 aim = this.YawPitch;
            Quaternion orientation = Quaternion.CreateFromYawPitchRoll(aim.X, aim.Y, 0);
            Ray deviationRay = new Ray(GameGlobals.PlayerPosition, Vector3.Transform(Vector3.Forward, orientation));
            Target selectedTarget = null;
            float shortestDistance = float.MaxValue;
            Vector3 touchPoint = Vector3.Zero;
            Vector3 hitPoint;
            float distance;
            foreach(Target target in stage.Targets) {
                if (target.Intersects(deviationRay, out hitPoint)) {
                    distance = (GameGlobals.PlayerPosition - hitPoint).Length();
                    if (distance < shortestDistance) {
                        selectedTarget = target;
                        shortestDistance = distance;
                        touchPoint = hitPoint;
                    }
                }
            }
            return (selectedTarget != null && selectedTarget.Break(touchPoint));
        }
    }
}
