// Stands in for QuestPDF.Infrastructure.Color: an ARGB colour.
using System;
using System.Globalization;
using SkiaSharp;

namespace QuestPDF.Infrastructure
{
    public struct Color
    {
        private readonly uint _argb;

        private Color(uint argb)
        {
            _argb = argb;
        }

        public static Color FromARGB(byte a, byte r, byte g, byte b)
        {
            return new Color(((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b);
        }

        /// <summary>"RRGGBB" or "AARRGGBB", with or without a leading '#'.</summary>
        public static Color FromHex(string hex)
        {
            string digits = (hex ?? string.Empty).TrimStart('#');
            uint value;
            if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                throw new ArgumentException("Not a hex colour: " + hex, "hex");
            return new Color(digits.Length == 6 ? 0xFF000000 | value : value);
        }

        internal SKColor ToSKColor()
        {
            return new SKColor(_argb);
        }
    }
}
