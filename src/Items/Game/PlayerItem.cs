/*
 * Renders the player's first-person gun and hands under a node that turns with the player's yaw
 * and pitch. The constructor builds the gun, hands, muzzle light, particles and sounds, then
 * subscribes to the weapon's shoot and reload events and the stage's round-prepared event. Each
 * prepared round swaps the gun and hand meshes, the skin textures, the shot sound and the table of
 * target poses. Every update picks a pose from the reload, zoom and stage state, eases the gun
 * toward it, adds sway from view movement and fades the shot flash. Dispose removes the three
 * handlers and frees the five sound objects.
 */
using System;
using System.Collections.Generic;
using Quasar;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Quasar.Shaders;
using Quasar.Global;
using FiringRange.Logic.Stage;
using FiringRange.Logic.Mode.Arcade;
using Quasar.Particles;
using Quasar.Elements;
using Microsoft.Xna.Framework.Graphics;
using FiringRange.Logic;
using Quasar.Audios;

namespace FiringRange.Items.Game
{
    class PlayerItem : RenderItem
    {
        private Player player;
        /// <summary>
        /// The gun is a child of this item and the hands are a child of the gun, so the hands
        /// follow every gun pose and kick.
        /// </summary>
        private RenderItem gun, hands;

        /// <summary>
        /// Yaw and pitch from the previous update, used to turn view movement into per-update sway.
        /// </summary>
        private Vector2 lastYawPitch;

        /// <summary>
        /// Target poses for the gun. ReloadFinished keeps the lowered reload position but drops the
        /// tilt, and it is used near the end of a reload.
        /// </summary>
        private enum WeaponTransformState
        {
            Standard,
            Zoom,
            Reload,
            ReloadFinished
        }

        /// <summary>
        /// Rebuilt in Stage_OnRoundPrepared. Every branch adds all four states, so the lookups in
        /// DoUpdate always find a key.
        /// </summary>
        Dictionary<WeaponTransformState, WeaponTransform> transformStates;

        /// <summary>
        /// State from the previous update, so the reload-end sound plays only once, on entering
        /// ReloadFinished.
        /// </summary>
        WeaponTransformState lastWeaponState = WeaponTransformState.Standard;

        ParticleSystem muzzleParticle, bulletCaseParticle;
        PooledAudio shotAudio, bulletCaseAudio;
        SimpleAudio reloadAudio, reloadEndAudio;
        SimpleAudio emptyMagazineAudio;

        bool wasReloading = false;
        /// <summary>
        /// Stage timer value taken when Reloading begins, which is detected through wasReloading.
        /// </summary>
        long lastReloadTime;

        /// <summary>
        /// Child of the gun and registered as a light. Each shot sets it to orange, and DoUpdate
        /// fades it back to black.
        /// </summary>
        Light light;

        /// <summary>
        /// Position and rotation pair, read-only from outside.
        /// </summary>
        private class WeaponTransform
        {
            protected Vector3 position;
            public Vector3 Position { get { return this.position; } }

            protected Quaternion rotation;
            public Quaternion Rotation { get { return this.rotation; } }

            public WeaponTransform(Vector3 position, Quaternion rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        public PlayerItem(Player player)
        {
            this.player = player;
            this.Transform.Translation = GameGlobals.PlayerPosition;

            gun = new RenderItem();
            hands = new RenderItem();
            this.addChild(gun);
            gun.addChild(hands);

            light = new Light(new Vector3(1, 1, 0));
            light.Transform.Translation = new Vector3(0, 0, -5);
            light.Ambient = Vector3.Zero;
            gun.addChild(light);
            // The light is both added to the gun's hierarchy and registered with addLight.
            this.addLight(light);

            muzzleParticle = ParticleSystem.Load("Muzzle");
            muzzleParticle.Transform.Translation = new Vector3(0, -0.015f, -0.18f);
            gun.addChild(muzzleParticle);

            bulletCaseParticle = ParticleSystem.Load("BulletCaseParticles");
            bulletCaseParticle.Transform.Translation = new Vector3(0.02f, 0, 0.02f);
            gun.addChild(bulletCaseParticle);

            reloadAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/PistolReload"]);
            reloadEndAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/PistolReloadEnd"]);
            emptyMagazineAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/PistolEmpty"]);

            bulletCaseAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/BulletCaseSound"], 5);

            player.Weapon.OnWeaponReload += new Action<Weapon>(CurrentWeapon_OnWeaponReload);
            player.Weapon.OnWeaponShoot += new Action<Weapon>(CurrentWeapon_OnWeaponShoot);
            player.Stage.OnRoundPrepared += new Action<Stage>(Stage_OnRoundPrepared);
            // Called once here so the first round's meshes, shot sound and pose table exist before
            // DoUpdate or any shot needs them.
            Stage_OnRoundPrepared(player.Stage);
        }

        void Stage_OnRoundPrepared(Stage stage)
        {
            string gunName = "";
            hands.clearMeshes();

            // The last round's shot sound is freed before its weapon's new one is made.
            if (shotAudio != null)
                shotAudio.Dispose();

            // Pistol shares its case with default, so any other weapon type is set up as a pistol.
            switch (player.Weapon.WeaponType)
            {
                case Weapon.WeaponTypes.Pistol:
                default:
                    #region Pistol
                    shotAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/PistolShot"], 5);

                    gunName = "M1911Mesh";
                    hands.addMesh(MeshManager.Meshes["Arms/GunHandMesh"]);
                    hands.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
                    hands.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Arms/HandTex");
                    hands.Mesh.Diffuse = Vector3.One;
                    hands.Mesh.Ambient = new Vector3(0.3f);

                    transformStates = new Dictionary<WeaponTransformState, WeaponTransform>();
                    transformStates.Add(WeaponTransformState.Standard, new WeaponTransform(new Vector3(0.07f, -0.03f, -0.45f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Zoom, new WeaponTransform(new Vector3(0, 0, -0.35f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Reload, new WeaponTransform(new Vector3(0.03f, -0.135f, -0.45f), Quaternion.CreateFromYawPitchRoll(0.2f, -0.4f, 0)));
                    transformStates.Add(WeaponTransformState.ReloadFinished, new WeaponTransform(new Vector3(0.03f, -0.135f, -0.45f), Quaternion.Identity));
                    #endregion
                    break;
                case Weapon.WeaponTypes.AssaultRifle:
                    #region AssaultRifle
                    shotAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/AssaultRifleShot"], 5);

                    gunName = "GalilMesh";
                    hands.addMesh(MeshManager.Meshes["Arms/GalilHandMesh"]);
                    hands.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
                    hands.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Arms/HandTex");
                    hands.Mesh.Diffuse = Vector3.One;
                    hands.Mesh.Ambient = new Vector3(0.3f);

                    transformStates = new Dictionary<WeaponTransformState, WeaponTransform>();
                    transformStates.Add(WeaponTransformState.Standard, new WeaponTransform(new Vector3(0.07f, -0.03f, -0.585f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Zoom, new WeaponTransform(new Vector3(0, 0, -0.56f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Reload, new WeaponTransform(new Vector3(0.02f, -0.235f, -0.72f), Quaternion.CreateFromYawPitchRoll(0.2f, -0.3f, 0)));
                    transformStates.Add(WeaponTransformState.ReloadFinished, new WeaponTransform(new Vector3(0.02f, -0.135f, -0.72f), Quaternion.Identity));
                    #endregion
                    break;
                case Weapon.WeaponTypes.SMG:
                    #region SMG
                    shotAudio = new PooledAudio(SoundEffectManager.SoundEffects["Guns/SubMachineGunShot"], 5);

                    gunName = "UziMesh";
                    hands.addMesh(MeshManager.Meshes["Arms/UziHandMesh"]);
                    hands.Mesh.Shader = ShaderManager.Shaders["Base2Lights"];
                    hands.Mesh.FirstMaterial.Texture = TextureManager.LoadTexture("Models/Arms/HandTex");
                    hands.Mesh.Diffuse = Vector3.One;
                    hands.Mesh.Ambient = new Vector3(0.3f);

                    transformStates = new Dictionary<WeaponTransformState, WeaponTransform>();
                    transformStates.Add(WeaponTransformState.Standard, new WeaponTransform(new Vector3(0.07f, -0.03f, -0.54f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Zoom, new WeaponTransform(new Vector3(0, 0, -0.455f), Quaternion.Identity));
                    transformStates.Add(WeaponTransformState.Reload, new WeaponTransform(new Vector3(0.03f, -0.185f, -0.495f), Quaternion.CreateFromYawPitchRoll(0.2f, -0.3f, 0)));
                    transformStates.Add(WeaponTransformState.ReloadFinished, new WeaponTransform(new Vector3(0.03f, -0.135f, -0.495f), Quaternion.Identity));
                    #endregion
                    break;
            }

            // The gun starts at the lowered reload position, so it eases up into its first pose
            // instead of appearing there.
            gun.Transform.Translation = transformStates[WeaponTransformState.Reload].Position;

            SkinManager.SkinCategory skinCategory;
            SkinManager.ObjectSkin current;

            gun.clearMeshes();
            skinCategory = SkinManager.GetSkinCategoryForWeapon(player.Weapon.WeaponType);
            current = SkinManager.Instance.GetCurrentSkin(skinCategory) as SkinManager.ObjectSkin;

            // The mesh key is built from the name chosen above, for example "Guns/M1911Mesh" for
            // the pistol.
            gun.addMesh(MeshManager.Meshes["Guns/" + gunName]);
            gun.Mesh.Shader = ShaderManager.Shaders[current.Shader];
            gun.Mesh.FirstMaterial.Texture = TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + current.Texture];
            // The second and third skin textures are bound only when the skin names them. Slot 3
            // always gets the cube map.
            if (current.Texture2.Length > 0)
                gun.Mesh.FirstMaterial.SetTexture(1, TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + current.Texture2]);
            if (current.Texture3.Length > 0)
                gun.Mesh.FirstMaterial.SetTexture(2, TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + current.Texture3]);
            gun.Mesh.FirstMaterial.SetTexture(3, CubeTextureManager.Textures["Cubemap"]);
            gun.Mesh.FirstMaterial.Ambient = new Vector3(0.3f);
            gun.Mesh.FirstMaterial.Diffuse = gun.Mesh.FirstMaterial.Specular = Vector3.One;
            gun.Mesh.FirstMaterial.Shininess = 16;
        }

        /// <summary>
        /// With bullets remaining, this plays the shot at a speed of about 0.9 to 1.15, bursts the
        /// muzzle and case particles, kicks the gun, plays the case sound and flashes the light.
        /// With no bullets it only plays the empty click.
        /// </summary>
        void CurrentWeapon_OnWeaponShoot(Weapon weapon)
        {
            if (weapon.RemainingBullets > 0)
            {
                shotAudio.Start();
                shotAudio.Speed = 1 + GameMath.Random.NextFloat(-0.1f, 0.15f);
                muzzleParticle.Burst();
                bulletCaseParticle.Burst();
                // Pushes the gun 0.1 toward +Z. Rest poses all have negative Z, so this moves it
                // back toward the view, and DoUpdate's easing returns it over the next updates.
                gun.Transform.Translation += new Vector3(0, 0, 0.1f);

                bulletCaseAudio.Start();
                bulletCaseAudio.Speed = 1 + GameMath.Random.NextFloat(-0.1f, 0.1f);

                light.Diffuse = light.Specular = new Vector3(1, 0.5f, 0);
            }
            else
            {
                emptyMagazineAudio.Start();
            }
        }

        void CurrentWeapon_OnWeaponReload(Weapon weapon)
        {
            reloadAudio.Start();
        }

        protected override void DoUpdate()
        {
            // The whole item turns with the view. Gun poses are offsets in this rotated space.
            Quaternion rotationYaw = Quaternion.CreateFromYawPitchRoll(player.YawPitch.X, player.YawPitch.Y, 0);
            this.Transform.Rotation = rotationYaw;

            // Reloading takes priority over zoom, and zoom over Standard. The stage check below
            // can still override all of them.
            WeaponTransformState state = WeaponTransformState.Standard;

            if (player.Weapon.State == Weapon.WeaponState.Reloading)
            {
                if (!wasReloading)
                    lastReloadTime = player.Stage.Timer.TotalTime;

                // The Reload pose is held until 200 timer units before the weapon's reload time
                // ends. For a reload time of 1500, the gun stays tilted for the first 1300 and
                // then shows ReloadFinished.
                if (player.Stage.Timer.TimeSince(lastReloadTime) < GameGlobals.WeaponReloadTime(player.Weapon.WeaponType) - 200)
                    state = WeaponTransformState.Reload;
                else
                    state = WeaponTransformState.ReloadFinished;
            }
            else if (player.IsZoomed)
            {
                state = WeaponTransformState.Zoom;
            }

            // At round end, at round start and after the stage finishes, the gun is always held in
            // the lowered reload pose.
            if(player.Stage.StageState == StageState.RoundEnded || player.Stage.IsFinished || player.Stage.StageState == StageState.RoundStarting)
            {
                state = WeaponTransformState.Reload;
            }

            // Set after the check above, so the next update compares against this one.
            wasReloading = (player.Weapon.State == Weapon.WeaponState.Reloading);

            // Each update covers a fixed share of the remaining distance: 35% when zoomed,
            // otherwise 20%. For example, 0.1 away becomes 0.08 after one update at 0.2, so the
            // speed depends on the update rate.
            gun.Transform.Translation = Vector3.Lerp(gun.Transform.Translation, transformStates[state].Position, 
                state == WeaponTransformState.Zoom ? 0.35f : 0.2f);

            // Sway is the view change since the last update, divided by 1 + Sensitivity*5 and
            // doubled again when zoomed. At sensitivity 0.2 the divisor is 2, or 4 when zoomed.
            float deltaYaw = player.YawPitch.X - lastYawPitch.X;
            float deltaPitch = player.YawPitch.Y - lastYawPitch.Y;

            float yawPitchFactor = 1 + Player.Sensitivity * 5;
            if (player.IsZoomed)
                yawPitchFactor *= 2;

            deltaYaw /= yawPitchFactor;
            deltaPitch /= yawPitchFactor;

            // The sway is added on top of the current rotation, then pulled 15% toward the state's
            // target rotation, so the gun lags behind view turns and settles back.
            gun.Transform.Rotation = Quaternion.Lerp(gun.Transform.Rotation * Quaternion.CreateFromYawPitchRoll(
                deltaYaw, deltaPitch, 0), transformStates[state].Rotation, 0.15f);

            lastYawPitch = player.YawPitch;

            // The shot flash loses 20% of its colour per update.
            light.Diffuse = light.Specular = Vector3.Lerp(light.Diffuse, Vector3.Zero, 0.2f);

            // On entering ReloadFinished, the looping reload sound is cut and the reload-end sound
            // plays once.
            if(state == WeaponTransformState.ReloadFinished && state != lastWeaponState)
            {
                reloadAudio.Stop();
                reloadEndAudio.Start();
            }

            lastWeaponState = state;

            base.DoUpdate();
        }

        public override void Dispose()
        {
            // A new delegate for the same method and instance compares equal to the one added, so
            // these lines remove the handlers added in the constructor.
            player.Weapon.OnWeaponReload -= new Action<Weapon>(CurrentWeapon_OnWeaponReload);
            player.Weapon.OnWeaponShoot -= new Action<Weapon>(CurrentWeapon_OnWeaponShoot);
            player.Stage.OnRoundPrepared -= new Action<Stage>(Stage_OnRoundPrepared);

            // Each sound is disposed and set to null, so a second Dispose call skips the ones
            // already freed.
            if (bulletCaseAudio != null)
            {
                bulletCaseAudio.Dispose();
                bulletCaseAudio = null;
            }

            if (reloadAudio != null)
            {
                reloadAudio.Dispose();
                reloadAudio = null;
            }

            if (reloadEndAudio != null)
            {
                reloadEndAudio.Dispose();
                reloadEndAudio = null;
            }

            if (shotAudio != null)
            {
                shotAudio.Dispose();
                shotAudio = null;
            }

            if (emptyMagazineAudio != null)
            {
                emptyMagazineAudio.Dispose();
                emptyMagazineAudio = null;
            }

            base.Dispose();
        }
    }
}
