using System;
using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// How text is laid out in a rectangle when drawn with ToolExtensions.DrawString: where it
    /// sits across and down, and whether it wraps.
    /// </summary>
    public class TextFormat : IDisposable
    {
        readonly StringFormat _format = new StringFormat();

        public StringAlignment Alignment
        {
            get { return _format.Alignment; }
            set { _format.Alignment = value; }
        }

        public StringAlignment LineAlignment
        {
            get { return _format.LineAlignment; }
            set { _format.LineAlignment = value; }
        }

        public bool WordWrap
        {
            get { return (_format.FormatFlags & StringFormatFlags.NoWrap) == 0; }
            set { _format.FormatFlags = value ? _format.FormatFlags & ~StringFormatFlags.NoWrap : _format.FormatFlags | StringFormatFlags.NoWrap; }
        }

        internal StringFormat StringFormat
        {
            get { return _format; }
        }

        public void Dispose()
        {
            _format.Dispose();
        }
    }
}
