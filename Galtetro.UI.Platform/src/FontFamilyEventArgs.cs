using System;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The font family picked in a font selector.
    /// </summary>
    public class FontFamilyEventArgs : EventArgs
    {
        public FontFamilyEventArgs(string fontFamily)
        {
            FontFamily = fontFamily;
        }

        public string FontFamily { get; }
    }
}
