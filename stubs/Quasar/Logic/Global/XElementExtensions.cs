// Stand-in for part of the Quasar engine: attribute helpers on XElement.
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    public static class XElementExtensions
    {
        /// <summary>The attribute's text, or "" when it is absent.</summary>
        public static string GetAttribute(this XElement e, string name)
        {
            XAttribute attribute = e.Attribute(name);
            return attribute == null ? "" : attribute.Value;
        }

        public static bool HasAttribute(this XElement e, string name)
        {
            return e.Attribute(name) != null;
        }

        /// <summary>"true" (any case) or "1" is true; anything else, or no attribute, is false.</summary>
        public static bool ParseBoolAttribute(this XElement e, string name)
        {
            string text = GetAttribute(e, name).Trim();
            bool value;
            if (bool.TryParse(text, out value))
                return value;
            return text == "1";
        }

        /// <summary>The attribute as an int; 0 when absent or not a number.</summary>
        public static int ParseIntAttribute(this XElement e, string name)
        {
            int value;
            int.TryParse(GetAttribute(e, name).Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>The attribute as a long; 0 when absent or not a number.</summary>
        public static long ParseLongAttribute(this XElement e, string name)
        {
            long value;
            long.TryParse(GetAttribute(e, name).Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// A colour written "r,g,b" with each part 0..255, e.g. color="86,233,210"; gives (r, g, b) / 255.
        /// Absent or malformed gives Vector3.Zero.
        /// </summary>
        public static Vector3 ParseColor3Attribute(this XElement e, string name)
        {
            string[] parts = GetAttribute(e, name).Split(',');
            if (parts.Length != 3)
                return Vector3.Zero;

            float[] rgb = new float[3];
            for (int i = 0; i < 3; i++)
            {
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out rgb[i]))
                    return Vector3.Zero;
            }
            return new Vector3(rgb[0], rgb[1], rgb[2]) / 255f;
        }

        public static void SetAttribute(this XElement e, string name, string value)
        {
            e.SetAttributeValue(name, value);
        }

        public static void SetLongAttribute(this XElement e, string name, long value)
        {
            e.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
