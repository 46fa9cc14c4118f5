// Stand-in for the Quasar engine's 2D layout helpers: rectangular areas given by size and
// centre, in 2D coordinates with Y up, split and inset by the layout functions.
using System;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static class Layout2D
    {
        /// <summary>An area: its size and its centre, relative to the item it belongs to.</summary>
        public struct LayoutData
        {
            public Vector2 size;
            internal Vector2 position;

            /// <summary>An area of this size centred on the item.</summary>
            public LayoutData(Vector2 size)
            {
                this.size = size;
                position = Vector2.Zero;
            }

            internal LayoutData(Vector2 size, Vector2 position)
            {
                this.size = size;
                this.position = position;
            }
        }

        /// <summary>The area less a border on every side.</summary>
        public static void InsideBorderLayout(LayoutData src, float border, out LayoutData result)
        {
            result = new LayoutData(Inset(src.size, border, border), src.position);
        }

        /// <summary>The area less a border on the left and right only.</summary>
        public static void InsideHorizontalBorderLayout(LayoutData src, float border, out LayoutData result)
        {
            result = new LayoutData(Inset(src.size, border, 0f), src.position);
        }

        /// <summary>A fixed band at the top, then the rest below it after the gap.</summary>
        public static void VerticalFixedFloatLayout(LayoutData src, float fixedSize, float gap, out LayoutData fixedPart, out LayoutData floatPart)
        {
            float fixedHeight = Math.Min(Math.Max(fixedSize, 0f), src.size.Y);
            float floatHeight = Math.Max(src.size.Y - fixedHeight - gap, 0f);
            fixedPart = new LayoutData(new Vector2(src.size.X, fixedHeight), new Vector2(src.position.X, Top(src) - fixedHeight * 0.5f));
            floatPart = new LayoutData(new Vector2(src.size.X, floatHeight), new Vector2(src.position.X, Bottom(src) + floatHeight * 0.5f));
        }

        /// <summary>A fixed band at the bottom, then the rest above it after the gap.</summary>
        public static void VerticalFloatFixedLayout(LayoutData src, float fixedSize, float gap, out LayoutData fixedPart, out LayoutData floatPart)
        {
            float fixedHeight = Math.Min(Math.Max(fixedSize, 0f), src.size.Y);
            float floatHeight = Math.Max(src.size.Y - fixedHeight - gap, 0f);
            fixedPart = new LayoutData(new Vector2(src.size.X, fixedHeight), new Vector2(src.position.X, Bottom(src) + fixedHeight * 0.5f));
            floatPart = new LayoutData(new Vector2(src.size.X, floatHeight), new Vector2(src.position.X, Top(src) - floatHeight * 0.5f));
        }

        /// <summary>Cell number index of a grid filled row by row from the top left.</summary>
        public static void GridLayout(LayoutData src, int columns, int rows, float gap, int index, out LayoutData cell)
        {
            columns = Math.Max(columns, 1);
            rows = Math.Max(rows, 1);
            float width = Math.Max((src.size.X - gap * (columns - 1)) / columns, 0f);
            float height = Math.Max((src.size.Y - gap * (rows - 1)) / rows, 0f);
            int column = index % columns;
            int row = index / columns;
            cell = new LayoutData(new Vector2(width, height), new Vector2(
                Left(src) + column * (width + gap) + width * 0.5f,
                Top(src) - row * (height + gap) - height * 0.5f));
        }

        /// <summary>The largest area of the given width/height ratio inside the area, same centre.</summary>
        public static void KeepAspectRatio(LayoutData src, float aspect, out LayoutData result)
        {
            Vector2 size = src.size;
            if (aspect > 0f && size.Y > 0f)
            {
                if (size.X / size.Y > aspect)
                {
                    size.X = size.Y * aspect;
                }
                else
                {
                    size.Y = size.X / aspect;
                }
            }
            result = new LayoutData(size, src.position);
        }

        private static float Left(LayoutData area)
        {
            return area.position.X - area.size.X * 0.5f;
        }

        private static float Top(LayoutData area)
        {
            return area.position.Y + area.size.Y * 0.5f;
        }

        private static float Bottom(LayoutData area)
        {
            return area.position.Y - area.size.Y * 0.5f;
        }

        private static Vector2 Inset(Vector2 size, float x, float y)
        {
            return new Vector2(Math.Max(size.X - 2f * x, 0f), Math.Max(size.Y - 2f * y, 0f));
        }
    }
}
