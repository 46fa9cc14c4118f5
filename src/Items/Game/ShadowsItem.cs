/*
 * Draws a soft blob shadow on the ground under every target in the stage, rebuilding the whole
 * rectangle batch each frame. A shadow fades in just after its target spawns and gets fainter the
 * higher the target is.
 */
using System;
using System.Linq;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Shaders;
using FiringRange.Logic.Stage;
using Quasar.Meshes.Dynamic;
using Quasar.Global;
using FiringRange.Logic;

namespace FiringRange.Items.Game
{
    class ShadowsItem : RenderItem
    {
        private RectangleListMesh shadowMesh;
        private Stage stage;
        /// <summary>
        /// Height at which the shadow reaches its faintest. Targets above it get no further fading.
        /// </summary>
        private float maxHeight = 8f;

        public ShadowsItem(Stage stage)
        {
            this.stage = stage;

            shadowMesh = new RectangleListMesh(64, TextureManager.Textures["blobShadow"]);
            shadowMesh.Shader = ShaderManager.Shaders["Shadow"];
            shadowMesh.UseXZCoords = true;
            // Forced alpha on the material is what lets the per-rectangle Diffuse alpha set in
            // CheckEntity control each shadow's opacity.
            shadowMesh.FirstMaterial.SetForcedAlpha(true);

            this.addMesh(this.shadowMesh);
        }

        protected override void DoUpdate()
        {
            // Clears and refills the batch every frame, so shadows of removed targets disappear
            // without any bookkeeping.
            this.shadowMesh.ClearRectangles();
            foreach(var entity in this.stage.Targets)
            {
                CheckEntity(entity, GameGlobals.TargetRadius(entity.Size));
            }
            this.shadowMesh.UpdateData();

            base.DoUpdate();
        }

        private void CheckEntity(Target t, float radius)
        {
            Vector3 position = t.WorldPosition;

            // Fades from 0 to 0.75 over 125 timer units after spawn, then the height term is
            // subtracted. A fully faded-in target at height 4 gives 0.75 - 0.5 * 0.5 = 0.5. At
            // height 8 or more it gives 0.25.
            float alpha = 0.75f * GameMath.Clamp(0f, 1f, this.stage.Timer.TimeSince(t.SpawnTime) / 125f);
            alpha -= 0.5f * (Math.Min(position.Y, maxHeight) / maxHeight);

            // Flattens the shadow onto the ground, and the small 0.01 lift keeps it just above the
            // ground plane.
            position.Y = 0f;
            RectangleListMesh.RectangleData rect = new RectangleListMesh.RectangleData();
            rect.Diffuse = new Vector4(1f,1f,1f,alpha);
            rect.Position = position + new Vector3(0,0.01f,0);
            rect.Size = new Vector2(radius * 3f, 0.65f);
            
            this.shadowMesh.AddRectangle(ref rect);
        }
    }
}
