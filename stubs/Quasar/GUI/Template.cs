// Stand-in for the Quasar engine's GUI template and nodes: the template makes the nodes that
// show a layout; the stand-in's own nodes are plain texts that `screen` prints.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Audios;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Input;
using Quasar.Meshes.Text;

namespace Quasar.GUI.Elements
{
    public class GroupControlElement : RenderItem
    {
        protected GroupControlElement(Button button)
        {
            Control = button;
        }

        internal Button Control { get; private set; }
    }

    public class DialogNode : Element
    {
        readonly Dialog dialog;

        public DialogNode(Dialog dialog) { this.dialog = dialog; }

        /// <summary>Title, text and the options, the chosen one in brackets.</summary>
        internal override string ScreenText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(dialog.Title).Append('\n').Append(dialog.Text).Append('\n');
                for (int i = 0; i < dialog.Answers.Length; i++)
                    sb.Append(i == dialog.Chosen ? "[" + dialog.Answers[i] + "] " : " " + dialog.Answers[i] + "  ");
                return sb.ToString();
            }
        }
    }

    public class GroupNode : Element
    {
    }

    /// <summary>The base template's node for a button or selector: its text, and a selector's value.</summary>
    internal class PlainControlElement : GroupControlElement
    {
        internal PlainControlElement(Button button) : base(button) { }

        internal override string ScreenText
        {
            get
            {
                Selector selector = Control as Selector;
                if (selector == null)
                    return Control.Text;
                return Control.Text + "  " + (selector.CanSelectPrevious ? "< " : "  ") + selector.CurrentOptionValue + (selector.CanSelectNext ? " >" : "");
            }
        }
    }

    /// <summary>The base template's node for button instructions: each glyph with its text.</summary>
    internal class InstructionsElement : Element
    {
        readonly ButtonInstructions instructions;

        internal InstructionsElement(ButtonInstructions instructions) { this.instructions = instructions; }

        internal override string ScreenText
        {
            get
            {
                List<string> parts = new List<string>();
                foreach (KeyValuePair<InputManager.MenuInputCodes, string> i in instructions.Instructions)
                    parts.Add(InputManager.GetInputGlyph(i.Key) + " " + i.Value);
                return string.Join("   ", parts);
            }
        }
    }
}

namespace Quasar.GameUtils.Template
{
    public class GameTemplate
    {
        internal static GameTemplate Last;

        protected PooledAudio interactionAudio, selectorAudio, cancelAudio, moveAudio;
        protected string interactAudioName = "MenuSelect";
        protected string selectorAudioName = "MenuSelector";
        protected string standardFont = "Standard";
        protected float[] HUDRectangleMargins = new float[4];
        protected float[] HUDRectanglePatternSize = new float[2];

        public static BitmapFont TitleFont { get { return BitmapFontManager.Fonts["Title"]; } }
        public static BitmapFont StandardFont { get { return BitmapFontManager.Fonts[Last != null ? Last.standardFont : "Standard"]; } }
        public static Vector3 TitleColor { get { return Vector3.One; } }
        public static Vector3 DialogTitleColor { get; set; } = Vector3.One;
        protected Vector3 DialogTitleColorDisabled { get; set; }

        public static PooledAudio InteractionAudio { get { return Last.interactionAudio; } }
        public static PooledAudio SelectorAudio { get { return Last.selectorAudio; } }
        public static PooledAudio MoveAudio { get { return Last.moveAudio; } }
        public static PooledAudio LayoutCancelAudio { get { return Last.cancelAudio; } }

        public virtual Vector2 GetButtonSize(Button button) { return new Vector2(400, 40); }

        public virtual GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            return new PlainControlElement((Button)control);
        }

        public virtual DialogNode CreateDialog(Quasar.GUI.Layout layout, Dialog dialog) { return new DialogNode(dialog); }

        public virtual GroupNode CreateGroup(Group group) { return new GroupNode(); }

        /// <summary>Button instructions show their glyphs and texts; a control type it does not know gets an empty node.</summary>
        public virtual Element CreateControl(Control control)
        {
            ButtonInstructions instructions = control as ButtonInstructions;
            return instructions != null ? new InstructionsElement(instructions) : new Element();
        }

        protected virtual void CreateElement(Quasar.GUI.Layout layout, LayoutElement element) { }

        internal void BuildElement(Quasar.GUI.Layout layout, LayoutElement element) { CreateElement(layout, element); }
    }
}
