/*
 * A perspective camera that looks from GameGlobals.PlayerPosition along the player's yaw and
 * pitch, with its field of view narrowed by the player's zoom factor on every update.
 */
using System;

using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Elements.Cameras;
using FiringRange.Logic;
using FiringRange.Logic.Stage;
using Quasar.Global;

namespace FiringRange.Items.Game
{
    class GameCamera : Camera
    {
        private Stage stage;

        public GameCamera(Stage stage)
        {
            this.stage = stage;

            projection = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 4, Engine.AspectRatio, 0.1f, 10000.0f);
        }

        protected override void DoUpdate()
        {
            Vector3 direction = Vector3.Transform(Vector3.Forward,
                Quaternion.CreateFromYawPitchRoll(stage.Player.YawPitch.X, stage.Player.YawPitch.Y, 0));

            // The π/4 field of view is divided by ZoomFactor. For example, a zoom of 2 gives π/8,
            // which is 22.5°.
            projection = Matrix.CreatePerspectiveFieldOfView(((float)Math.PI / 4) / stage.Player.ZoomFactor, Engine.AspectRatio, 0.1f, 10000.0f);
            cameraTransform.Matrix = Matrix.CreateLookAt(GameGlobals.PlayerPosition, GameGlobals.PlayerPosition + direction,
                Vector3.Up);

            base.DoUpdate();
        }
    }
}
