/*
 * Shows edge-of-screen arrows for targets that are off screen or near its border. Each frame,
 * every target's position is projected with the game camera. It is then unprojected into the
 * current scene camera's screen-centred coordinates. Targets beyond 47% of the width or height
 * from the centre get an icon, clamped inward and rotated to point from the centre toward the
 * target.
 */
using System;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Elements;
using FiringRange.Logic.Stage;
using FiringRange.Logic;
using Quasar.Tweening;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Scenes;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Global;

namespace FiringRange.Items.Game
{
    class TargetIndicatorItem : RenderItem
    {
        private Stage stage;
        private RectangleListMesh targetIcons;
        private Camera camera;

        public TargetIndicatorItem(Stage stage, Camera camera)
        {
            this.stage = stage;
            this.camera = camera;

            this.targetIcons = new RectangleListMesh(32, TextureManager.Textures["TargetIcon"]);
            this.addMesh(targetIcons);
        }

        protected override void DoUpdate()
        {
            this.targetIcons.ClearRectangles();
            foreach(Target target in this.stage.Targets)
            {
                // The result is taken through the game camera and then back through the current
                // scene camera, so the test and the icon placement below both work in the scene
                // camera's units.
                Vector4 screenPoint = this.camera.ProjectPoint(target.Position);

                Vector4 centredPoint = Scene.CurrentInstance.Camera.UnprojectPoint(screenPoint);
                // Uses centre-relative coordinates. With a pseudo width of 1280, a target is
                // flagged once its X is at least 601.6 either side of the centre.
                if(Math.Abs(centredPoint.X) >= Camera2D.PseudoBackBufferWidth * 0.47f ||
                    Math.Abs(centredPoint.Y) >= Camera2D.PseudoBackBufferHeight * 0.47f)
                {
                    RectangleListMesh.RectangleData rect = new RectangleListMesh.RectangleData();
                    rect.Size = new Vector2(64f);
                    rect.Diffuse = Vector4.One;
                    // Clamps the icon to 42.5% of the pseudo back-buffer size from the centre,
                    // which is inside the 47% trigger line. With a width of 1280 the icon's X
                    // stays within ±544.
                    rect.Position = new Vector3(GameMath.Clamp(-Camera2D.PseudoBackBufferSize * 0.425f, Camera2D.PseudoBackBufferSize * 0.425f, GameMath.ToVector2(centredPoint)),0f);

                    // The icon can't be at the origin, because only points beyond the trigger line
                    // reach here and clamping keeps them away from the centre. That makes the
                    // normalisation well defined.
                    Vector2 direction = Vector2.Normalize(GameMath.ToVector2(rect.Position));
                    rect.Rotation = GameMath.VectorAngle(direction);

                    this.targetIcons.AddRectangle(ref rect);
                }
            }

            this.targetIcons.UpdateData();
            base.DoUpdate();
        }
    }
}
