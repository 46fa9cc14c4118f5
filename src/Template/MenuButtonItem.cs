/*
 * Draws menu controls as render items. MenuButtonItem wraps a Button with a left-aligned label and
 * a background rectangle that shows only while the button has focus. MenuSelectorItem adds a
 * right-aligned value with arrows on the sides where another option exists. Both subscribe to
 * their control's events in the constructor, unsubscribe in Dispose and play template audio on
 * interaction; the button item also detaches itself from its parent when its control is removed.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Quasar;
using Quasar.Elements;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GUI.Containers;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Shaders;
using Quasar.Textures;

namespace FiringRange.Template
{
    /// <summary>
    /// Button item for the extended game template
    /// </summary>
    public class MenuButtonItem : GroupControlElement
    {
        Button button;
        protected TextMesh text;
        protected RenderItem textItem;

        Sized2DRectangleMesh bgMesh;

        public MenuButtonItem(Button button)
            : base(button)
        {
            textItem = new RenderItem();
            // The label sits 95% of the width to the left and half the height up; for a 200 by 40
            // button that is (-190, 20).
            textItem.Transform.Translation = new Vector3(-button.Size.X * .95f, button.Size.Y * .5f, 0);
            addChild(textItem);

            bgMesh = new Sized2DRectangleMesh(new Vector2(button.Size.X, button.Size.Y), Vector3.One);
            // The background is shifted left and up by half its size plus half a unit; for a 200
            // by 40 button that is (-99.5, 20.5). It starts invisible.
            bgMesh.Offset = new Vector2(-button.Size.X * .5f + .5f, button.Size.Y * .5f + .5f);
            bgMesh.Alpha = 0;
            addMesh(bgMesh);

            text = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(2, Vector2.Zero, HorizontalAlignment.Left), 30, true);
            text.Offset = new Vector2(.5f, 3);
            text.Text = button.Text;
            text.Scale = 1;

            textItem.addMesh(text);

            this.button = button;

            button.OnInteraction += OnInteraction;
            button.OnRemoved += OnRemoved;
        }

        void OnRemoved(Control c)
        {
            // The Parent check covers an item that is not attached to anything when its control is
            // removed.
            if (Parent != null)
                Parent.removeChild(this);
        }

        protected virtual void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.InteractionAudio.Start();
        }

        protected override void DoUpdate()
        {
            // Focus inverts the colours: black text on the white background at .75 alpha; without
            // focus the text is white and the background fully transparent.
            if (button.Focused)
            {
                text.FirstMaterial.Diffuse = Vector3.Zero;
                bgMesh.FirstMaterial.Alpha = .75f;
            }
            else
            {
                bgMesh.FirstMaterial.Alpha = 0;
                text.FirstMaterial.Diffuse = Vector3.One;
            }

            base.DoUpdate();
        }

        public Element Element
        {
            get { return this; }
        }

        public override void Dispose()
        {
            // The null check skips unsubscribing once button has been cleared.
            if (button != null)
            {
                button.OnInteraction -= OnInteraction;
                button.OnRemoved -= OnRemoved;
            }

            button = null;

            base.Dispose();
        }
    }

    /// <summary>
    /// Selector item for the extended game template
    /// </summary>
    public class MenuSelectorItem : MenuButtonItem
    {
        protected TextMesh selectorText;
        
        Selector selector;

        /// <summary>
        /// Passing the selector to the base constructor gives it the button item's label, focus
        /// colouring and removal handling.
        /// </summary>
        public MenuSelectorItem(Selector selector)
            : base(selector)
        {
            // This handler is removed in Dispose; the base constructor has already hooked the
            // interaction and removal handlers.
            selector.OnChange += OnChange;

            this.selector = selector;

            selectorText = new TextMesh(ExtendedGameTemplate.MenuFont, new TextDrawProperties(2, Vector2.Zero, HorizontalAlignment.Right), 30, true);
            selectorText.Offset = new Vector2(.5f, 3);
            selectorText.Scale = 1;

            // This second offset is the one that takes effect: 5% of the width in from the right
            // edge, plus half the height and 3 down; a 200-wide selector gets x = -9.5.
            selectorText.Offset = new Vector2(-selector.Size.X * .05f + .5f, selector.Size.Y * .5f + 3);

            addMesh(selectorText);
        }

        void OnChange(Selector selectorChanged, int selection, string value)
        {
            // A change of option and an interaction both play the selector sound; the override
            // below replaces the button's interaction sound.
            GameTemplate.SelectorAudio.Start();
        }

        protected override void OnInteraction(Button buttonPressed, PlayerIndex whoPressed)
        {
            GameTemplate.SelectorAudio.Start();
        }

        protected override void DoUpdate()
        {
            // The base update runs first, so the label and background colours are already set when
            // the value text is rebuilt.
            base.DoUpdate();

            selectorText.StringBuilder.Length = 0;
            // Arrows appear only toward available options: "< value >" in the middle of the list,
            // "< value" at the last option and " value" at the first.
            selectorText.StringBuilder.Append(selector.CanSelectPrevious ? @"< " : @" ");
            selectorText.StringBuilder.Append(selector.CurrentOptionValue);
            selectorText.StringBuilder.Append(selector.CanSelectNext ? @" >" : @"");

            if (selector.Focused)
            {
                // Focused value text turns black to match the label on the highlighted background.
                selectorText.FirstMaterial.Diffuse = Vector3.Zero;
            }
            else
            {
                selectorText.FirstMaterial.Diffuse = Vector3.One;
            }
        }

        public override void Dispose()
        {
            if (selector != null)
            {
                // Only the selector's own handler is removed here; base.Dispose removes the button
                // handlers.
                selector.OnChange -= OnChange;
            }

            selector = null;

            base.Dispose();
        }
    }
}
