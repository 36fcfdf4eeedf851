using System;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A row or column dragged to a new size: RowCol is its grid index, HeightWidth the new height
    /// or width in pixels.
    /// </summary>
    public class ResizeEventArgs : EventArgs
    {
        public ResizeEventArgs(int rowCol, int heightWidth)
        {
            RowCol = rowCol;
            HeightWidth = heightWidth;
        }

        public int RowCol { get; }

        public int HeightWidth { get; }
    }
}
