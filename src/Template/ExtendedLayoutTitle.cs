/*
 * Draws a layout's title in the template title font and colour, refreshing the text from the
 * layout on every update.
 */
using Microsoft.Xna.Framework;
using Quasar.Items._2D;
using Quasar.GameUtils.Template;
using Quasar.Elements.Cameras;
using Quasar.Meshes.Text;
using Quasar.GUI;

namespace FiringRange.Template {
    internal class ExtendedLayoutTitle: BasicText {
        private Layout layout;

        public ExtendedLayoutTitle(Layout layout): base(GameTemplate.TitleFont, new TextDrawProperties(1, Vector2.Zero, HorizontalAlignment.Left), 50) {
            // X is -0.25 of the width minus 206.5, and Y is 0.35 of the height plus 0.5, in pseudo
            // back buffer units.
            Transform.Translation = new Vector3(-Camera2D.PseudoBackBufferWidth * 0.25f + 230 - 437 + 0.5f, Camera2D.PseudoBackBufferHeight * 0.35f + 0.5f, 0);
            this.layout = layout;
            Text = layout.Title;
            Diffuse = GameTemplate.TitleColor;
        }

        protected override void DoUpdate() {
            this.Text = layout.Title;
            base.DoUpdate();
        }
    }
}
