/*
 * Builds and runs the 3D shooting-range scene for a stage: camera, light, player and score items,
 * environment geometry, a break particle effect and the sound effects. It reacts to stage events
 * instead of polling. Each spawned target gets a TargetItem, tracked by target id and removed
 * again when the stage removes the target. Breaks play panned, distance-scaled audio plus
 * particles, and the start and end of each round play voice lines. Dispose unhooks these handlers
 * and disposes each audio object before disposing the base scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Elements;
using Quasar.GameUtils.Audio;
using Quasar.Global;
using Quasar.GUI.Containers;
using Quasar.GUI.Controls;
using Quasar.Language;
using Quasar.Lighting;
using Quasar.Meshes;
using Quasar.Particles;
using Quasar.Shaders;
using Quasar.Textures;
using FiringRange.Items.Game;
using FiringRange.Logic;
using FiringRange.Logic.Stage;
using FiringRange.Template;

namespace FiringRange.Scenes
{
    class StageScene : Scene
    {
        Stage stage;

        Light light;
        GameCamera gameCamera;
        public GameCamera GameCamera
        {
            get { return gameCamera; }
        }

        /// <summary>
        /// Maps each live target's Id to its scene item so OnTargetRemoved can find and remove it;
        /// 5 is only the dictionary's initial capacity.
        /// </summary>
        Dictionary<int, TargetItem> targetNodes = new Dictionary<int, TargetItem>(5);
        
        ParticleSystem targetBreakParticle;
        
        GroupedAudio targetAudio;
        PooledAudio bullseyeAudio;

        PooledAudio targetAppearAudio;
        PooledAudio targetDisappearAudio;

        SimpleAudio firstRoundSound;
        SimpleAudio nextRoundSound;
        SimpleAudio roundCompleteSound;
        SimpleAudio roundFailedSound;

        GroupedAudio cheerSound;
        
        public StageScene(Stage stage)
        {
            this.stage = stage;

            // The camera is both assigned as the scene camera and added as an item, so it is
            // updated with the other scene items.
            gameCamera = new GameCamera(stage);
            Camera = gameCamera;
            Add(gameCamera);
            
            light = new Light(Vector3.One);
            light.Ambient = Vector3.One;
            light.Specular = Vector3.One;
            light.Attenuation = new Vector3(1, 0, 0);
            light.Transform.Translation = new Vector3(-4, 6, -2);

            addLight(light);

            Add(new PlayerItem(stage.Player));
            Add(new HitScoresItem(stage));
            Add(new ShadowsItem(stage));
            
            // The environment mesh's two textures are added in order, base texture first and
            // lightmap second, and the door mesh follows the same order.
            Mesh environmentMesh = new XMesh(@"ShootingRange/ShootingRangeMesh");
            environmentMesh.Shader = ShaderManager.Shaders[@"Background"];
            environmentMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture(@"Models/ShootingRange/ShootingRangeTex"));
            environmentMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture(@"Models/ShootingRange/ShootingRangeLightmap"));
            environmentMesh.Diffuse = Vector3.One;
            environmentMesh.Ambient = new Vector3(0.10f, 0.15f, 0.20f);
            environmentMesh.FirstMaterial.FloatParameters.Add(5);
            environmentMesh.FirstMaterial.FloatParameters.Add(40);

            Mesh lightBeamsMesh = new XMesh(@"ShootingRange/LightShaftsMesh");
            lightBeamsMesh.Shader = ShaderManager.Shaders[@"SimpleAdd"];
            lightBeamsMesh.Texture = TextureManager.LoadTexture(@"Models/ShootingRange/LightShaftsTex");
            lightBeamsMesh.FirstMaterial.SetForcedAlpha(true);
            
            Mesh envDoorMesh = new XMesh(@"ShootingRange/ShootingRangeDoorMesh");
            envDoorMesh.Shader = ShaderManager.Shaders[@"Background"];
            envDoorMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture(@"Models/ShootingRange/ShootingRangeTex"));
            envDoorMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture(@"Models/ShootingRange/ShootingRangeDoorLightmap"));
            // The door copies the environment's colours and both float parameters so the two
            // pieces render alike; the parameters are read by index, so their Add order above must
            // stay the same.
            envDoorMesh.Diffuse = environmentMesh.Diffuse;
            envDoorMesh.Ambient = environmentMesh.Ambient;
            envDoorMesh.FirstMaterial.FloatParameters.Add(environmentMesh.FirstMaterial.FloatParameters[0]);
            envDoorMesh.FirstMaterial.FloatParameters.Add(environmentMesh.FirstMaterial.FloatParameters[1]);

            // Three range segments are placed 12 units apart along -Z (z = 0, -12, -24), and each
            // new item is given the same environment and light-shaft mesh objects.
            for (int i = 0; i < 3; i++)
            {
                RenderItem environmentSegment = new RenderItem(environmentMesh);
                environmentSegment.Transform.Translation = new Vector3(0, 0, i * -12f);

                environmentSegment.addMesh(lightBeamsMesh);

                Add(environmentSegment);
            }

            // The door mesh is used twice: once at the origin, and once at z = -24 turned pi
            // radians about the up axis so it faces the other way.
            Add(new RenderItem(envDoorMesh));
            
            RenderItem environmentFinalSegment = new RenderItem(envDoorMesh);
            environmentFinalSegment.Transform.Translation = new Vector3(0, 0, -24);
            environmentFinalSegment.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI);
            
            Add(environmentFinalSegment);

            // One particle system serves every break; stage_OnTargetBroken bursts it at each
            // broken target's position.
            targetBreakParticle = ParticleSystem.Load(@"TargetBreak");
            Add(targetBreakParticle);

            targetAppearAudio = new PooledAudio(SoundEffectManager.SoundEffects[@"TargetAppear"], 4);
            targetDisappearAudio = new PooledAudio(SoundEffectManager.SoundEffects[@"TargetDisappear"], 4);

            // The four break sounds are grouped under one object, whose Pan and Volume are set
            // before each Start in stage_OnTargetBroken.
            targetAudio = new GroupedAudio();
            targetAudio.AddAudio(SoundEffectManager.SoundEffects[@"Target1"]);
            targetAudio.AddAudio(SoundEffectManager.SoundEffects[@"Target2"]);
            targetAudio.AddAudio(SoundEffectManager.SoundEffects[@"Target3"]);
            targetAudio.AddAudio(SoundEffectManager.SoundEffects[@"Target4"]);

            bullseyeAudio = new PooledAudio(SoundEffectManager.SoundEffects[@"BullseyeSound"], 4);

            firstRoundSound = new SimpleAudio(SoundEffectManager.SoundEffects[@"Voices/FirstRound"]);
            nextRoundSound = new SimpleAudio(SoundEffectManager.SoundEffects[@"Voices/NextRound"]);

            roundCompleteSound = new SimpleAudio(SoundEffectManager.SoundEffects[@"Voices/RoundComplete"]);
            roundFailedSound = new SimpleAudio(SoundEffectManager.SoundEffects[@"Voices/RoundFailed"]);

            // The six cheer lines are grouped the same way and started only from bullseye combos.
            cheerSound = new GroupedAudio();
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Amazing"]);
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Awesome"]);
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Excellent"]);
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Good"]);
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Great"]);
            cheerSound.AddAudio(SoundEffectManager.SoundEffects[@"Voices/Incredible"]);
            
            //Hook into Stage target events
            stage.OnTargetSpawn += OnTargetSpawn;
            stage.OnTargetRemoved += OnTargetRemoved;

            stage.OnTargetBroken += stage_OnTargetBroken;
            stage.OnRoundPrepared += stage_OnRoundPrepared;
            stage.OnRoundEnded += stage_OnRoundEnded;

            XACTJukebox.Instance.StartSonglist("Game");
        }

        /// <summary>
        /// The voice line is chosen from RoundPassed, the same flag RoundEndedItem uses to pick
        /// COMPLETED or FAILED.
        /// </summary>
        void stage_OnRoundEnded(Stage stage)
        {
            if (stage.TargetManager.RoundPassed)
                roundCompleteSound.Start();
            else
                roundFailedSound.Start();
        }

        void stage_OnRoundPrepared(Stage stage)
        {
            // CurrentRound is zero-based: round 0 plays the first-round line and every later round
            // plays the next-round line.
            if (stage.TargetManager.CurrentRound > 0)
                nextRoundSound.Start();
            else
                firstRoundSound.Start();
        }

        void stage_OnTargetBroken(Stage stage, Target target, Vector3 hitPoint, bool bullseye)
        {
            // Pan and volume are set on the shared group object before Start, so they apply to
            // this playback.
            targetAudio.Pan = getTargetPan(target);
            // Volume stays between .5 and 1: the Z offset past the near distance is divided by -26
            // and clamped to 0..1, then halved and raised by .5. A target 13 units beyond
            // TargetDistance_Near gives .5 * .5 + .5 = .75, and 26 or more units gives 1.
            targetAudio.Volume = GameMath.Clamp(0, 1, (target.Position.Z - GameGlobals.TargetDistance_Near) / -26f) * .5f + .5f;
            targetAudio.Start();

            targetBreakParticle.Burst(target.Position);

            if (bullseye)
            {
                // The bullseye sound plays on top of the normal break sound, not instead of it.
                bullseyeAudio.Start();

                //Combo at least 3 and only to odd combos!
                if (stage.TargetManager.CurrentCombo > 2 && stage.TargetManager.CurrentCombo % 2 != 0)
                    cheerSound.Start();
            }
        }

        void OnTargetSpawn(Stage stage, Target target)
        {
            targetAppearAudio.Pan = getTargetPan(target);
            targetAppearAudio.Start();

            // The target's item is added to the scene and indexed by Id in the same step, so the
            // two stay paired until OnTargetRemoved.
            TargetItem targetItem = new TargetItem(target);
            
            Add(targetItem);
            // Dictionary.Add throws if this Id is already tracked, so a target Id must be removed
            // before it can spawn again.
            targetNodes.Add(target.Id, targetItem);
        }

        float getTargetPan(Target t)
        {
            // X divided by MaxTargetXPos and clamped to -1..1 gives the stereo pan: a target at
            // half the maximum X pans 0.5 right, and anything beyond the maximum pans fully to
            // that side.
            return GameMath.Clamp(-1, 1, t.Position.X / GameGlobals.MaxTargetXPos);
        }

        void OnTargetRemoved(Stage stage, Target target)
        {
            //We assume that if it just disappears, then we play the disappear audio
            //And break audio will be played independently
            if (stage.IsInPlayableState && !target.IsBroken)
            {
                // Broken targets are skipped here because stage_OnTargetBroken already played
                // their sound.
                targetDisappearAudio.Pan = getTargetPan(target);
                targetDisappearAudio.Start();
            }
            
            // Indexing throws KeyNotFoundException if this target never went through
            // OnTargetSpawn; the item leaves the scene before its entry is dropped.
            Remove(targetNodes[target.Id]);
            targetNodes.Remove(target.Id);
        }
        
        public override void Update()
        {
            base.Update();
        }

        public override void Render()
        {
            base.Render();
        }
        
        public override void Dispose()
        {
            // Handlers are unhooked first, so stage events raised after this point no longer reach
            // this scene's handlers once its audio is disposed.
            stage.OnTargetSpawn -= OnTargetSpawn;
            stage.OnTargetRemoved -= OnTargetRemoved;

            stage.OnTargetBroken -= stage_OnTargetBroken;
            stage.OnRoundPrepared -= stage_OnRoundPrepared;
            stage.OnRoundEnded -= stage_OnRoundEnded;

            // Each audio object is disposed and its field cleared, so the scene keeps no reference
            // to a released sound.
            if (firstRoundSound != null)
            {
                firstRoundSound.Dispose();
                firstRoundSound = null;
            }

            if (nextRoundSound != null)
            {
                nextRoundSound.Dispose();
                nextRoundSound = null;
            }

            if (roundCompleteSound != null)
            {
                roundCompleteSound.Dispose();
                roundCompleteSound = null;
            }

            if (roundFailedSound != null)
            {
                roundFailedSound.Dispose();
                roundFailedSound = null;
            }

            if (cheerSound != null)
            {
                cheerSound.Dispose();
                cheerSound = null;
            }
            
            if (targetAudio != null)
            {
                targetAudio.Dispose();
                targetAudio = null;
            }

            if (targetAppearAudio != null)
            {
                targetAppearAudio.Dispose();
                targetAppearAudio = null;
            }

            if (targetDisappearAudio != null)
            {
                targetDisappearAudio.Dispose();
                targetDisappearAudio = null;
            }

            if (bullseyeAudio != null)
            {
                bullseyeAudio.Dispose();
                bullseyeAudio = null;
            }

            stage = null;

            base.Dispose();
        }
    }
}
