// Stands in for ComponentOne's C1.Win.C1FlexGrid.BeforeMouseDownEventArgs: a mouse press before the
// grid handles it; Cancel keeps the grid from selecting, editing or resizing.
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class BeforeMouseDownEventArgs : EventArgs
    {
        public BeforeMouseDownEventArgs(MouseEventArgs e)
        {
            Button = e.Button;
            Clicks = e.Clicks;
            X = e.X;
            Y = e.Y;
        }

        public MouseButtons Button { get; }
        public int Clicks { get; }
        public int X { get; }
        public int Y { get; }
        public bool Cancel { get; set; }
    }
}
