/*
 * Draws one Target as a textured mesh whose texture and shader come from the current skin for the
 * target's size category. The constructor picks the skin once. DoUpdate runs each frame and reads
 * the target's stage timer, spawn time, lifespan, position and size to set fade, placement, scale
 * and a depth-based darkening before the base update runs.
 */
using Quasar;
using FiringRange.Logic;
using FiringRange.Logic.Mode.Arcade;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FiringRange.Logic.Stage;

namespace FiringRange.Items.Game
{
    class TargetItem:RenderItem
    {
        const float FADEIN_PERCENTAGE = 0.03f;
        const float FADEOUT_PERCENTAGE = 0.95f;

        Target target;
        public TargetItem(Target target)
        {
            addMesh(MeshManager.Meshes["Target/TargetMesh"].Clone());
            Mesh.Diffuse=Vector3.One;
            Mesh.FirstMaterial.Specular=new Vector3(0.2f);
            Mesh.FirstMaterial.Shininess=8;
        
            bool small = target.Size == Target.TargetSize.Small;
            SkinManager.SkinCategory skinCategory = small ? SkinManager.SkinCategory.SmallTarget : SkinManager.SkinCategory.Target;

            // The current skin must be an ObjectSkin. Otherwise the as-cast gives null, and
            // reading skin.Texture throws.
            SkinManager.ObjectSkin skin=SkinManager.Instance.GetCurrentSkin(skinCategory) as SkinManager.ObjectSkin;
            Mesh.Texture =
                TextureManager.Textures["Skins/" + SkinManager.GetSkinCategoryText(skinCategory) + "/" + skin.Texture];

            Mesh.Shader = ShaderManager.Shaders[skin.Shader];
            this.target = target;
        }

        protected override void DoUpdate()
        {
            // Elapsed stage time as a fraction of the lifespan: the target fades in over the first
            // 3% and fades out over the last 5%. With lifespan 100, at 1 elapsed t=0.01 and Alpha
            // is about 0.33; at 97.5 elapsed t=0.975 and Alpha=1-0.025/0.05=0.5.
            float normalizedTime = (float) (target.Stage.Timer.TotalTime - target.SpawnTime)/target.Lifespan;
            if (normalizedTime < FADEIN_PERCENTAGE)
                Alpha = normalizedTime / FADEIN_PERCENTAGE;
            else if (normalizedTime > FADEOUT_PERCENTAGE)
                Alpha = 1f - (normalizedTime - FADEOUT_PERCENTAGE) / (1-FADEOUT_PERCENTAGE);
            else
                Alpha = 1;

            Transform.Translation = target.WorldPosition;
            Transform.Scale = new Vector3(GameGlobals.TargetRadius(target.Size));

            // Fading into the wall at the background

            float attenuation = GameMath.Clamp(0, 1, (target.Position.Z - GameGlobals.TargetDistance_Near) / (-20f));
            
            // Attenuation is 0 at TargetDistance_Near and grows by 1/20 per unit of Z behind it,
            // clamped to the 0 to 1 range, so a target 10 units further back gets 0.5. Diffuse and
            // specular both move from their full values toward the darker ones as it grows.
            Mesh.Diffuse =new Vector3(GameMath.Interpolate(1,0.375f,attenuation));
            Mesh.FirstMaterial.Specular=new Vector3(GameMath.Interpolate(0.2f, 0.1f, attenuation));
         
            base.DoUpdate();
        }


    }
}
