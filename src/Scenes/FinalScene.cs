/*
 * Runs the final full-screen post-process pass with a shader picked by the current special effect
 * skin. The constructor binds the shader, adds a second texture for two of the effects, and
 * appends one Vector4 and one float parameter that Update overwrites each frame when a stage is
 * given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using Quasar.Scenes;
using Quasar.Shaders;
using Quasar.Renders;
using Quasar.Items._2D;
using Quasar.GameUtils.Template;
using Quasar.Textures;
using Quasar.Global;
using FiringRange.Logic.Mode.Arcade;

namespace FiringRange.Scenes {
    internal class FinalScene: PostprocessScene {
        /// <summary>
        /// Write-only: sets the post-process material's diffuse colour including alpha.
        /// </summary>
        public Vector4 Color {
            set { PostProcess.Material.DiffuseWithAlpha = value; }
        }
        Logic.Stage.Stage stage = null;
        Camera gameCamera;
        public FinalScene(Camera gameCamera, Texture2D texture, Logic.Stage.Stage stage): base(texture) {
            this.stage=stage;
            this.gameCamera = gameCamera;
            SkinManager.SpecialEffectSkin effect=SkinManager.Instance.GetCurrentSkin(SkinManager.SkinCategory.SpecialEffect) as SkinManager.SpecialEffectSkin;
            switch(effect.SpecialEffect) {
                case SkinManager.SpecialEffectSkin.SpecialEffects.Standard:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["Final"];
                    break;
                case SkinManager.SpecialEffectSkin.SpecialEffects.NightVision:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["NightVision"];
                    break;
                case SkinManager.SpecialEffectSkin.SpecialEffects.OldSchool:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["OldMovie"];
                    // Effects that need a second input texture bind it to slot 1.
                    PostProcess.Material.SetTexture(1,TextureManager.Textures["Noise"]);
                    break;
                case SkinManager.SpecialEffectSkin.SpecialEffects.BlackWhite:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["BlackWhite"];
                    break;
                case SkinManager.SpecialEffectSkin.SpecialEffects.Acid:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["Acid"];
                    PostProcess.Material.SetTexture(1,TextureManager.Textures["Acid"]);
                    break;
                default:
                    PostProcess.Mesh.Shader=ShaderManager.Shaders["Final"];
                    break;
            }
            // Update writes index 0 of both parameter lists, so each needs at least one entry;
            // these Add calls supply one.
            PostProcess.Material.Vector4Parameters.Add(Vector4.Zero);
            PostProcess.Material.FloatParameters.Add(0);
        }
        /// <summary>
        /// Without a stage, Update skips both parameter writes.
        /// </summary>
        public FinalScene(Camera gameCamera, Texture2D texture): this(gameCamera, texture, null) {
        }

        public override void Update() {
            if (stage != null) {
                // Eases the float toward 0 while the stage is playable and toward 1 otherwise; the
                // Vector4 gets fresh random values every frame.
                PostProcess.Material.FloatParameters[0] = GameMath.Damping(PostProcess.Material.FloatParameters[0], stage.IsInPlayableState ? 0 : 1, 0.95f);
                PostProcess.Material.Vector4Parameters[0] = GameMath.RandomVector4();
            }
            base.Update();
        }
    }
}
