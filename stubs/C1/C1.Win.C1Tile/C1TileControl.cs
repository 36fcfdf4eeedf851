// Stands in for ComponentOne's C1.Win.C1Tile.C1TileControl: a scrollable WinForms control that
// lays out groups of tiles in cells, draws them with their templates, raises a tile's Click on a
// left click and, with AllowChecking, checks or unchecks a tile on a right click.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Tile
{
    /// <summary>
    /// Unlike the library's control, which shows such changes at once, setting CellWidth,
    /// CellHeight, Orientation, the group padding, spacing and title settings, GroupFont or any of
    /// the colours here neither lays out nor repaints the control. A change to a tile's Text,
    /// Image1, Template or size works the same way. Each shows only after the next layout or paint,
    /// for example after EndUpdate, a resize or a hover.
    /// </summary>
    public class C1TileControl : ScrollableControl
    {
        private const int TileSpacing = 6;
        private readonly List<KeyValuePair<Rectangle, Tile>> _placed = new List<KeyValuePair<Rectangle, Tile>>();
        private readonly List<KeyValuePair<Point, Group>> _titles = new List<KeyValuePair<Point, Group>>();
        private int _updating;
        private Tile _hot;

        public C1TileControl()
        {
            Groups = new GroupCollection(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            AutoScroll = true;
        }

        public GroupCollection Groups { get; }
        public TemplateCollection Templates { get; } = new TemplateCollection();

        public bool AllowChecking { get; set; }
        public int CellWidth { get; set; } = 64;
        public int CellHeight { get; set; } = 64;
        public LayoutOrientation Orientation { get; set; }

        public Color TileBackColor { get; set; } = Color.White;
        public Color TileForeColor { get; set; } = Color.Black;
        public Color TileBorderColor { get; set; } = Color.LightGray;
        public Color HotBorderColor { get; set; } = SystemColors.Highlight;
        public Color CheckBorderColor { get; set; } = SystemColors.Highlight;
        public Color CheckMarkColor { get; set; } = Color.White;

        public Font GroupFont { get; set; }
        /// <summary>The size in points of the group titles when GroupFont is not set.</summary>
        public int GroupTextSize { get; set; } = 12;
        public Padding GroupPadding { get; set; }
        public int GroupSpacing { get; set; } = 20;
        /// <summary>Where a group's title sits, from the top left of the group.</summary>
        public int GroupTextX { get; set; }
        public int GroupTextY { get; set; }

        public event EventHandler<TileEventArgs> TileChecked;
        public event EventHandler<TileEventArgs> TileUnchecked;

        /// <summary>The tiles checked now, in group order.</summary>
        public Tile[] CheckedTiles
        {
            get
            {
                var list = new List<Tile>();
                foreach (Group g in Groups)
                    foreach (Tile t in g.Tiles)
                        if (t.Checked)
                            list.Add(t);
                return list.ToArray();
            }
        }

        public void UncheckAllTiles()
        {
            foreach (Tile t in CheckedTiles)
                t.Checked = false;
        }

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            if (_updating > 0 && --_updating == 0)
                Relayout();
        }

        internal void OnTileCheckedChanged(Tile tile)
        {
            Invalidate();
            (tile.Checked ? TileChecked : TileUnchecked)?.Invoke(this, new TileEventArgs(tile));
        }

        internal void Relayout()
        {
            if (_updating == 0)
                PerformLayout();
        }

        /// <summary>
        /// Places the groups one after another (under each other when vertical), each with its
        /// title, then its tiles in cells that wrap at the control's width (height when horizontal).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _placed.Clear();
            _titles.Clear();
            bool vertical = Orientation == LayoutOrientation.Vertical;
            int x = Padding.Left, y = Padding.Top;
            int room = vertical ? ClientSize.Width - Padding.Horizontal : ClientSize.Height - Padding.Vertical;
            int right = 0, bottom = 0;
            foreach (Group g in Groups)
            {
                _titles.Add(new KeyValuePair<Point, Group>(new Point(x + GroupTextX, y + GroupTextY), g));
                int gx = x + GroupPadding.Left, gy = y + GroupPadding.Top;
                int cx = gx, cy = gy, groupRight = gx, groupBottom = gy;
                foreach (Tile t in g.Tiles)
                {
                    int w = CellWidth * Math.Max(1, t.HorizontalSize) + TileSpacing * (Math.Max(1, t.HorizontalSize) - 1);
                    int h = CellHeight * Math.Max(1, t.VerticalSize) + TileSpacing * (Math.Max(1, t.VerticalSize) - 1);
                    if (vertical && cx > gx && cx + w > x + room)
                    {
                        cx = gx;
                        cy = groupBottom + TileSpacing;
                    }
                    else if (!vertical && cy > gy && cy + h > y + room)
                    {
                        cy = gy;
                        cx = groupRight + TileSpacing;
                    }
                    _placed.Add(new KeyValuePair<Rectangle, Tile>(new Rectangle(cx, cy, w, h), t));
                    groupRight = Math.Max(groupRight, cx + w);
                    groupBottom = Math.Max(groupBottom, cy + h);
                    if (vertical)
                        cx += w + TileSpacing;
                    else
                        cy += h + TileSpacing;
                }
                groupRight += GroupPadding.Right;
                groupBottom += GroupPadding.Bottom;
                right = Math.Max(right, groupRight);
                bottom = Math.Max(bottom, groupBottom);
                if (vertical)
                    y = groupBottom + GroupSpacing;
                else
                    x = groupRight + GroupSpacing;
            }
            AutoScrollMinSize = new Size(right + Padding.Right, bottom + Padding.Bottom);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            Font groupFont = GroupFont ?? new Font(Font.FontFamily, GroupTextSize);
            foreach (var title in _titles)
                TextRenderer.DrawText(g, title.Value.Text, groupFont, title.Key, ForeColor);
            if (GroupFont == null)
                groupFont.Dispose();
            foreach (var placed in _placed)
            {
                Rectangle r = placed.Key;
                Tile t = placed.Value;
                using (var back = new SolidBrush(TileBackColor))
                    g.FillRectangle(back, r);
                if (t.Template != null)
                    foreach (BaseElement element in t.Template.Elements)
                        element.Draw(g, t, r, Font, TileForeColor);
                Color border = t.Checked ? CheckBorderColor : t == _hot ? HotBorderColor : TileBorderColor;
                if (border.A > 0)
                    using (var pen = new Pen(border, t.Checked ? 2 : 1))
                        g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
                if (t.Checked)
                    DrawCheckMark(g, r);
            }
        }

        /// <summary>A tick in a corner triangle at the top right of a checked tile.</summary>
        private void DrawCheckMark(Graphics g, Rectangle r)
        {
            const int size = 18;
            using (var brush = new SolidBrush(CheckBorderColor))
                g.FillPolygon(brush, new[] { new Point(r.Right - size, r.Top), new Point(r.Right, r.Top), new Point(r.Right, r.Top + size) });
            using (var pen = new Pen(CheckMarkColor, 2))
                g.DrawLines(pen, new[] { new Point(r.Right - 10, r.Top + 5), new Point(r.Right - 7, r.Top + 8), new Point(r.Right - 2, r.Top + 2) });
        }

        private Tile TileAt(Point p)
        {
            p.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            foreach (var placed in _placed)
                if (placed.Key.Contains(p))
                    return placed.Value;
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Tile t = TileAt(e.Location);
            if (t != _hot)
            {
                _hot = t;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hot = null;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Tile t = TileAt(e.Location);
            if (t == null)
                return;
            if (e.Button == MouseButtons.Left)
                t.OnClick();
            else if (e.Button == MouseButtons.Right && AllowChecking)
                t.Checked = !t.Checked;
        }
    }
}
