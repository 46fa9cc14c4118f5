// Stand-in for part of the Quasar engine: StringBuilder.AppendNumber and its options.
using System;
using System.Globalization;
using System.Text;

namespace Quasar.Global
{
    [Flags]
    public enum AppendNumberOptions
    {
        None = 0,
        /// <summary>Groups thousands with commas: 12,000.</summary>
        CommaSeparated = 1,
        /// <summary>Writes + before a positive number.</summary>
        Signed = 2,
        /// <summary>Room for one more digit on screen; the text is unchanged.</summary>
        ExtraDigit = 4,
        /// <summary>At least two digits, zero padded: 05.</summary>
        ForceTwoDigits = 8,
        /// <summary>Pads with zeros up to the digit count.</summary>
        ZeroPad = 16,
        /// <summary>Groups thousands with commas: 12,000.</summary>
        ThousandsSeparator = 32,
        /// <summary>Groups thousands with spaces: 12 000.</summary>
        AddSpaces = 64,
        /// <summary>Right-aligned on screen; the text is unchanged.</summary>
        FixFromRight = 128
    }

    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendNumber(this StringBuilder sb, int value)
        {
            return AppendInteger(sb, value, 0, AppendNumberOptions.None);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, long value)
        {
            return AppendInteger(sb, value, 0, AppendNumberOptions.None);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, int value, AppendNumberOptions options)
        {
            return AppendInteger(sb, value, 0, options);
        }

        public static StringBuilder AppendNumber(this StringBuilder sb, long value, AppendNumberOptions options)
        {
            return AppendInteger(sb, value, 0, options);
        }

        /// <summary>At least `digits` digits: zero padded with ZeroPad, space padded otherwise.</summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, int value, int digits, AppendNumberOptions options)
        {
            return AppendInteger(sb, value, digits, options);
        }

        /// <summary>Fixed decimals with a point: (70f, 1) gives 70.0.</summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, float value, int decimals)
        {
            if (decimals < 0)
                decimals = 0;
            if (Math.Round(value, Math.Min(decimals, 15)) == 0)
                value = 0;
            return sb.Append(value.ToString("F" + decimals, CultureInfo.InvariantCulture));
        }

        static StringBuilder AppendInteger(StringBuilder sb, long value, int digits, AppendNumberOptions options)
        {
            bool negative = value < 0;
            ulong magnitude = negative ? (ulong)(-(value + 1)) + 1 : (ulong)value;
            string text = magnitude.ToString(CultureInfo.InvariantCulture);

            bool zeroPad = (options & (AppendNumberOptions.ZeroPad | AppendNumberOptions.ForceTwoDigits)) != 0;
            int minDigits = digits;
            if ((options & AppendNumberOptions.ForceTwoDigits) != 0 && minDigits < 2)
                minDigits = 2;
            if (zeroPad && text.Length < minDigits)
                text = text.PadLeft(minDigits, '0');

            char separator = '\0';
            if ((options & AppendNumberOptions.AddSpaces) != 0)
                separator = ' ';
            else if ((options & (AppendNumberOptions.CommaSeparated | AppendNumberOptions.ThousandsSeparator)) != 0)
                separator = ',';
            if (separator != '\0')
            {
                StringBuilder grouped = new StringBuilder();
                for (int i = 0; i < text.Length; i++)
                {
                    if (i > 0 && (text.Length - i) % 3 == 0)
                        grouped.Append(separator);
                    grouped.Append(text[i]);
                }
                text = grouped.ToString();
            }

            if (negative)
                text = "-" + text;
            else if ((options & AppendNumberOptions.Signed) != 0 && value > 0)
                text = "+" + text;

            if (!zeroPad && text.Length < minDigits)
                text = text.PadLeft(minDigits, ' ');

            return sb.Append(text);
        }
    }
}
