// Stand-in for part of the Quasar engine: math helpers (Quasar.Global.GameMath) and the
// System.Random extensions the game uses.
using System;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static class GameMath
    {
        public static Random Random { get; } = new Random();

        /// <summary>a + (b - a) * t.</summary>
        public static float Interpolate(float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }

        public static float Clamp(float min, float max, float value)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static Vector2 Clamp(Vector2 min, Vector2 max, Vector2 value)
        {
            return new Vector2(Clamp(min.X, max.X, value.X), Clamp(min.Y, max.Y, value.Y));
        }

        /// <summary>Keeps the given share of the current value: current * keep + target * (1 - keep).</summary>
        public static float Damping(float current, float target, float keep)
        {
            return current * keep + target * (1 - keep);
        }

        /// <summary>Same direction, the given length; a zero vector stays zero.</summary>
        public static Vector2 VectorSetLength(Vector2 v, float length)
        {
            float current = v.Length();
            if (current == 0)
                return Vector2.Zero;
            return v * (length / current);
        }

        /// <summary>Angle of the direction in radians, counter-clockwise from +X.</summary>
        public static float VectorAngle(Vector2 direction)
        {
            return (float)Math.Atan2(direction.Y, direction.X);
        }

        public static Vector2 ToVector2(Vector4 v)
        {
            return new Vector2(v.X, v.Y);
        }

        public static Vector2 ToVector2(Vector3 v)
        {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>Four random components in [0, 1).</summary>
        public static Vector4 RandomVector4()
        {
            return new Vector4((float)Random.NextDouble(), (float)Random.NextDouble(), (float)Random.NextDouble(), (float)Random.NextDouble());
        }

        public static Vector3 RGBToVector(int r, int g, int b)
        {
            return new Vector3(r, g, b) / 255f;
        }

        /// <summary>Reads what AppendNumber(int) wrote; 0 when the text is not a number.</summary>
        public static int ParseInt(string s)
        {
            int value;
            int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>Reads what AppendNumber(long) wrote; 0 when the text is not a number.</summary>
        public static long ParseLong(string s)
        {
            long value;
            long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static string LongToString(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Appends only the suffix of the ordinal: st, nd, rd or th.</summary>
        public static void OrdinalFor(int number, StringBuilder sb)
        {
            int n = Math.Abs(number);
            string suffix = "th";
            if (n % 100 < 11 || n % 100 > 13)
            {
                switch (n % 10)
                {
                    case 1:
                        suffix = "st";
                        break;
                    case 2:
                        suffix = "nd";
                        break;
                    case 3:
                        suffix = "rd";
                        break;
                }
            }
            sb.Append(suffix);
        }

        /// <summary>Same as OrdinalFor(number, sb); the flag changes nothing here.</summary>
        public static void OrdinalFor(int number, StringBuilder sb, bool flag)
        {
            OrdinalFor(number, sb);
        }
    }

    public static class RandomExtensions
    {
        /// <summary>A float in [min, max).</summary>
        public static float NextFloat(this Random random, float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static bool NextBool(this Random random)
        {
            return random.Next(2) == 1;
        }
    }

    public static class VectorExtensions
    {
        public static bool ZeroLength(this Vector3 v)
        {
            return v.LengthSquared() == 0;
        }
    }
}
