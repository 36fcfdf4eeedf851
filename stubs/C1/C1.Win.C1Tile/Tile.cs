// Stands in for ComponentOne's C1.Win.C1Tile.Tile: one tile of a group, drawn by its template;
// checking or unchecking it is reported by its tile control.
using System;
using System.Drawing;

namespace C1.Win.C1Tile
{
    public class Tile
    {
        private bool _checked;

        internal Group Group;

        public string Text { get; set; }
        public Image Image1 { get; set; }
        public object Tag { get; set; }
        public Template Template { get; set; }

        /// <summary>The tile's size in cells.</summary>
        public int HorizontalSize { get; set; } = 1;
        public int VerticalSize { get; set; } = 1;

        public event EventHandler Click;

        /// <summary>A change raises the control's TileChecked or TileUnchecked.</summary>
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                Group?.Control?.OnTileCheckedChanged(this);
            }
        }

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
