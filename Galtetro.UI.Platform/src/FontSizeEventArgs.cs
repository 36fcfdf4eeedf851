using System;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The font size picked in a font size selector.
    /// </summary>
    public class FontSizeEventArgs : EventArgs
    {
        public FontSizeEventArgs(float fontSize)
        {
            FontSize = fontSize;
        }

        public float FontSize { get; }
    }
}
