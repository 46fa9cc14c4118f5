/*
 * Draws a row of sixteen textured squares as a progress bar, tinting the ones below the given
 * fraction red; UpdateProgress rebuilds the whole mesh on each call.
 */
using Quasar;
using Quasar.Meshes;
using Quasar.Global;
using Quasar.Textures;
using Microsoft.Xna.Framework;

namespace FiringRange.Items.Game.HUD
{
    class NextBar : RenderItem
    {
        private const int RECTANGLE_COUNT = 16;

        /// <summary>
        /// Sixteen squares spaced 10 apart plus 6, giving 166.
        /// </summary>
        public const float TOTAL_WIDTH = RECTANGLE_COUNT * 10 + 6;

        RectangleListMesh mesh;

        public NextBar()
        {
            mesh = new RectangleListMesh(RECTANGLE_COUNT, Quasar.Textures.TextureManager.Textures["HUD/ScoreBar"]);

            this.addMesh(mesh);
        }

        public void UpdateProgress(float value)
        {
            mesh.ClearRectangles();

            RectangleListMesh.RectangleData r = new RectangleListMesh.RectangleData();
            r.Size = new Vector2(16, 16);
            
            for(int i = 0; i < RECTANGLE_COUNT; i++)
            {
                float factor = (float)i / RECTANGLE_COUNT;
                r.Position = new Vector3(10 * (i + 1), 8, 0);

                // Square i turns red when i/16 is below value: for 0.5, squares 0 to 7 (factors 0
                // to 0.4375) turn red, and 0 or less leaves every square white.
                if (factor < value)
                    r.Diffuse = new Vector4(1, 0, 0, 1);
                else
                    r.Diffuse = Vector4.One;

                mesh.AddRectangle(ref r);
            }

            mesh.UpdateData();
        }
    }
}
