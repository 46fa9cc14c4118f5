// Stand-in for the Quasar engine's text meshes and fonts: no font ships, so a font is a named
// placeholder; a text mesh keeps its text in its StringBuilder so that `screen` can print it.
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Meshes;

namespace Quasar.Meshes.Text
{
    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center,
        LEFT = Left,
        RIGHT = Right,
        Centered = Center
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>A font handle; fonts are looked up by name and none ship.</summary>
    public class BitmapFont
    {
        internal BitmapFont(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    /// <summary>Fonts by name: each lookup gives a placeholder of that name.</summary>
    public class BitmapFontManager
    {
        private BitmapFontManager()
        {
        }

        public static BitmapFontManager Fonts { get; } = new BitmapFontManager();

        public BitmapFont this[string name]
        {
            get { return new BitmapFont(name); }
        }
    }

    /// <summary>Scale, offset and alignment of a line of text.</summary>
    public struct TextDrawProperties
    {
        public TextDrawProperties(float scale, Vector2 offset, HorizontalAlignment align)
        {
            Scale = scale;
            Offset = offset;
            Alignment = align;
        }

        public TextDrawProperties(float scale, HorizontalAlignment align)
            : this(scale, Vector2.Zero, align)
        {
        }

        public TextDrawProperties(Vector2 offset, HorizontalAlignment align)
            : this(1f, offset, align)
        {
        }

        public TextDrawProperties(HorizontalAlignment align)
            : this(1f, Vector2.Zero, align)
        {
        }

        internal float Scale { get; }

        internal Vector2 Offset { get; }

        internal HorizontalAlignment Alignment { get; }
    }

    /// <summary>Alignment, area and scale of the text of a box.</summary>
    public struct TextBoxDrawProperties
    {
        public TextBoxDrawProperties(HorizontalAlignment h, Layout2D.LayoutData area, float scale, VerticalAlignment v)
        {
            Alignment = h;
            Area = area;
            Scale = scale;
            VerticalAlignment = v;
        }

        internal HorizontalAlignment Alignment { get; }

        internal Layout2D.LayoutData Area { get; }

        internal float Scale { get; }

        internal VerticalAlignment VerticalAlignment { get; }
    }

    /// <summary>A line of text; its StringBuilder holds the text.</summary>
    public class TextMesh : Mesh
    {
        public TextMesh(BitmapFont font, TextDrawProperties props, int capacity)
            : this(font, props, capacity, false)
        {
        }

        public TextMesh(BitmapFont font, TextDrawProperties props, int capacity, bool flag)
        {
            StringBuilder = new System.Text.StringBuilder(capacity > 0 ? capacity : 16);
            Offset = props.Offset;
            Scale = props.Scale;
        }

        public StringBuilder StringBuilder { get; }

        /// <summary>Replaces the text; null leaves it empty.</summary>
        public string Text
        {
            set
            {
                StringBuilder.Length = 0;
                StringBuilder.Append(value);
            }
        }

        public float Scale { get; set; }

        internal override string ScreenText => StringBuilder.ToString();
    }

    /// <summary>Text laid out in an area; its StringBuilder holds the text.</summary>
    public class TextBoxMesh : Mesh
    {
        public TextBoxMesh(BitmapFont font, TextBoxDrawProperties props, int capacity, bool flag)
        {
            StringBuilder = new System.Text.StringBuilder(capacity > 0 ? capacity : 16);
            Offset = props.Area.position;
        }

        public StringBuilder StringBuilder { get; }

        /// <summary>Replaces the text; null leaves it empty.</summary>
        public string Text
        {
            set
            {
                StringBuilder.Length = 0;
                StringBuilder.Append(value);
            }
        }

        internal override string ScreenText => StringBuilder.ToString();
    }

    /// <summary>An element that shows one text.</summary>
    public class BasicText : Element
    {
        private readonly StringBuilder text;

        public BasicText(BitmapFont font, TextDrawProperties props, int capacity)
        {
            text = new StringBuilder(capacity > 0 ? capacity : 16);
        }

        /// <summary>Replaces the text; null leaves it empty.</summary>
        public string Text
        {
            set
            {
                text.Length = 0;
                text.Append(value);
            }
        }

        public Vector3 Diffuse { get; set; } = Vector3.One;

        internal override string ScreenText => text.ToString();
    }
}
