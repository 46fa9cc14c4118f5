/*
 * Draws a crosshair of four bars around the screen centre, tinted by the current crosshair skin.
 * The bars spread apart with weapon inaccuracy and view rotation, and fade out while zoomed or
 * reloading. The constructor creates and orients the bars, and each DoUpdate computes a target
 * alpha and a spread distance, then eases every bar toward them.
 */
using FiringRange.Logic.Mode.Arcade;
using FiringRange.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Textures;

namespace FiringRange.Items.Game
{
    internal class ReticleItem : RenderItem
    {
        private Stage stage;
        /// <summary>
        /// Smoothed rotation amount carried across frames, so the spread grows and shrinks
        /// gradually.
        /// </summary>
        private float movingEffect = 0;

        /// <summary>
        /// Fixed slots: 0 right, 1 at negative Y, 2 left, 3 at positive Y. The switch in DoUpdate
        /// relies on the same order.
        /// </summary>
        private RenderItem[] rectangles = new RenderItem[4];

        public ReticleItem(Stage stage)
        {
            var skin = SkinManager.Instance.GetCurrentSkin(SkinManager.SkinCategory.Crosshair) as SkinManager.CrosshairSkin;

            this.stage = stage;

            for (int i = 0; i < 4; i++)
            {
                Mesh mesh = new BorderedRectangle(TextureManager.Textures["Crosshair"], new Vector2(8, 4), 1, 1, 1, 1);
                rectangles[i] = new RenderItem(mesh);
                rectangles[i].Diffuse = skin.Color;

                // Bar 2 is unrotated, and each other bar is turned by its angle around the centre
                // from bar 2, so all four face the centre alike.
                switch (i)
                {
                    case 0:
                        rectangles[i].Transform.Translation = new Vector3(16, 0, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.Pi);
                        break;
                    case 1:
                        rectangles[i].Transform.Translation = new Vector3(0, -16, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2);
                        break;
                    case 2:
                        rectangles[i].Transform.Translation = new Vector3(-16, 0, 0);
                        break;
                    case 3:
                        rectangles[i].Transform.Translation = new Vector3(0, 16, 0);
                        rectangles[i].Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.TwoPi - MathHelper.PiOver2);
                        break;
                }
                addChild(rectangles[i]);
            }
        }

        protected override void DoUpdate()
        {
            float alpha = 1;
            if (stage.Player.IsZoomed || stage.Player.Weapon.State == Weapon.WeaponState.Reloading)
            {
                alpha = 0;
            }
            float moving = 0;
            // Rotation speeds of 0.1 or less count as still; faster turning passes its length
            // through GameMath.Clamp with bounds 0 and 1.
            if (stage.Player.RotateSpeed.Length() > 0.1f)
            {
                moving = GameMath.Clamp(0, 1, stage.Player.RotateSpeed.Length());
            }

            movingEffect = GameMath.Damping(movingEffect, moving, 0.85f);

            // Base gap 16, plus the shoot offset times 600, plus up to 12 for turning; an offset
            // of 0.01 with movingEffect 0.5 gives 16 + 6 + 6 = 28. Scaling by bar 0's alpha, taken
            // before the loop below updates it, pulls the bars into the centre as they fade.
            float spread = 16 + stage.Player.CurrentShootOffset * 600 + movingEffect * 12;
            spread *= rectangles[0].Alpha;
            for (int i = 0; i < 4; i++)
            {
                rectangles[i].Alpha = GameMath.Damping(rectangles[i].Alpha, alpha, 0.85f);
                switch (i)
                {
                    case 0:
                        rectangles[i].Transform.Translation = new Vector3(spread, 0, 0);
                        break;
                    case 1:
                        rectangles[i].Transform.Translation = new Vector3(0, -spread, 0);
                        break;
                    case 2:
                        rectangles[i].Transform.Translation = new Vector3(-spread, 0, 0);
                        break;
                    case 3:
                        rectangles[i].Transform.Translation = new Vector3(0, spread, 0);
                        break;
                }
            }

            base.DoUpdate();
        }
    }
}
