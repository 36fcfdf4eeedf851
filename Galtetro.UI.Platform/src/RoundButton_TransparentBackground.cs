/*
 * A custom-painted, round-cornered button with a transparent background, carrying an Operand value
 * and key data for the group that contains it. Each paint picks one of three color sets: checked,
 * hovered or normal. The normal state draws only centered text, while the other two draw an
 * antialiased rounded shape from GetRegionPath with an optional fill and border. Mouse enter, move
 * and leave toggle the hover flag and repaint, and a press of any mouse button is forwarded to
 * ButtonClickHandle so the owner decides on selection.
 */
using Galtetro.Model;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class RoundButton_TransparentBackground : Control
    {
        public ButtonKeyData KeyData { get; set; }
        /// <summary>
        /// The owning panel compares this with Operand.Equal to find and track the selection; it
        /// may be null.
        /// </summary>
        public Operand Value { get; set; }

        /// <summary>
        /// Radius in pixels of each rounded corner in GetRegionPath; each corner arc spans twice
        /// this value.
        /// </summary>
        private int _cornerRadius = 5;
        public int CornerRadius
        {
            get { return _cornerRadius; }
            set { _cornerRadius = value;}
        }
        /// <summary>
        /// Hover colors default to Transparent. A color with zero alpha makes OnPaint skip the fill
        /// or border it would otherwise draw.
        /// </summary>
        private Color _hotOverBorderColor = Color.Transparent;
        public Color HotOverBorderColor
        {
            get
            {
                return _hotOverBorderColor;
            }
            set
            {
                _hotOverBorderColor = value;
            }
        }
        private Color _hotOverBackColor = Color.Transparent;
        public Color HotOverBackColor 
        { 
            get
            {
                return _hotOverBackColor;
            }
            set
            {
                _hotOverBackColor = value;
            }
        }
        private Color _hotOverTextColor = Color.Transparent;
        public Color HotOverTextColor
        {
            get
            {
                return _hotOverTextColor;   
            }
            set
            {
                _hotOverTextColor = value;
            }
        }
        /// <summary>
        /// In the normal state OnPaint uses only the text color; the normal back and border colors
        /// are read, but nothing is filled or outlined in that state.
        /// </summary>
        private Color _normalBorderColor = Color.White;
        public Color NormalBorderColor
        {
            get {
                return _normalBorderColor;
            }
            set { _normalBorderColor = value; }
        }
        private Color _normalBackColor = Color.White;
        public Color NormalBackColor
        {
            set { _normalBackColor = value; }

            get
            {
                return _normalBackColor;
            }
        }
        private Color _normalTextColor = Color.White;
        public Color NormalTextColor
        {
            set { _normalTextColor = value; }

            get
            {
                return _normalTextColor;
            }
        }

        private Color _checkedBorderColor = Color.White;
        public Color CheckedBorderColor
        {
            get
            {
                return _checkedBorderColor;
            }
            set
            {
                _checkedBorderColor = value;
            }
        }
        private Color _checkedBackColor = Color.White;
        public Color CheckedBackColor
        {
            get
            {
                return _checkedBackColor;
            }
            set
            {
                _checkedBackColor = value;
            }
        }
        private Color _checkedTextColor = Color.White;
        public Color CheckedTextColor
        {
            get
            {
                return _checkedTextColor;
            }
            set
            {
                _checkedTextColor = value;
            }
        }
        private bool _isHotOver = false;
        private bool _isChecked = false;
        /// <summary>
        /// Setting Checked does not repaint; callers must invalidate afterwards, as the owning
        /// panel does.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
            }
        }
        /// <summary>
        /// Pen width of the border, fixed at 1.
        /// </summary>
        private int _borderSize = 1;

        public RoundButton_TransparentBackground()
        {
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer leaves all drawing to OnPaint
            // on an off-screen buffer. SupportsTransparentBackColor must be enabled before
            // BackColor can be set to Transparent on the next line.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
        }
        /// <summary>
        /// Raised on mouse press rather than release, for every mouse button; the owning panel uses
        /// it for both selection and right-click handling.
        /// </summary>
        public System.Action<RoundButton_TransparentBackground, MouseEventArgs> ButtonClickHandle;
        public object UserData;
        protected override void OnPaint(PaintEventArgs e)
        {
            // Checked takes precedence over hover, so a checked button looks the same whether or
            // not the pointer is over it.
            bool isPlainText = true;
            Color drawBorderColor = _normalBorderColor;
            Color drawBackColor = _normalBackColor;
            Color drawTextColor = _normalTextColor;
            if (_isChecked)
            {
                drawTextColor = _checkedTextColor;
                drawBackColor = _checkedBackColor;
                drawBorderColor = _checkedBorderColor;
                isPlainText = false;
            }
            else
            {
                drawTextColor = _normalTextColor;
                drawBackColor = _normalBackColor;
                drawBorderColor = _normalBorderColor;
                if (_isHotOver)
                {
                    isPlainText = false;
                    drawBackColor = _hotOverBackColor;
                    drawTextColor = _hotOverTextColor;
                    drawBorderColor = _hotOverBorderColor;
                }
            }
            if (isPlainText)
            {
                using (SolidBrush b = new SolidBrush(drawTextColor))
                {
                    var sz = this.ClientSize;
                    //绘制矩形
                    Rectangle ctl_rectangle = new Rectangle(0, 0, sz.Width, sz.Height);
                    // Shrinks the text rectangle by one pixel on each side; a 100 by 30 button
                    // lays out its text in a 98 by 28 area starting at 1,1.
                    ctl_rectangle.Inflate(-1, -1);
                    var stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(this.Text, this.Font, (Brush)b, (RectangleF)ctl_rectangle, (StringFormat)stringFormat);
                }
                return;
            }
            //次处要启用抗锯齿，不启用的话圆角绘制起来很难看
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            GraphicsPath graphicsPath = this.GetRegionPath();
            //当色值的Alpha不为零是实现，第一次绘制背景色。
            if (drawBackColor.A > 0)
            {

                using (SolidBrush b = new SolidBrush(drawBackColor))
                {
                    e.Graphics.FillPath((Brush)b, graphicsPath);
                }
            }
            //绘制文字
            using (SolidBrush b = new SolidBrush(drawTextColor))
            {
                var sz = this.ClientSize;
                //绘制矩形
                Rectangle ctl_rectangle = new Rectangle(0, 0, sz.Width, sz.Height);
                ctl_rectangle.Inflate(-1, -1);
                var stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(this.Text, this.Font, (Brush)b, (RectangleF)ctl_rectangle, (StringFormat)stringFormat);
            }
            //当色值的Alpha不为零是实现，第三次绘制边框色。
            if (drawBorderColor.A > 0)
            {
                using (Pen pen = new Pen(drawBorderColor, _borderSize))
                {
                    e.Graphics.DrawPath(pen, graphicsPath);
                }
            }

        }
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            _isHotOver = true;
            this.Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isHotOver = false;
            this.Invalidate();
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Marks the button hot and repaints on every mouse move, not only on enter.
            _isHotOver = true;
            this.Invalidate();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
        }
        /// <summary>
        /// The base handler is not called, so ButtonClickHandle is the only way a press is
        /// reported.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (ButtonClickHandle != null)
            {
                ButtonClickHandle(this, mevent);
            }
        }
        protected GraphicsPath GetRegionPath()
        {
            var arc_corner_radius = this.CornerRadius; //圆角的参考数值
            // One pixel is taken off the width and height so a 1-pixel border on the right and
            // bottom edges stays inside the client area; a 100 by 30 button gives an outline from
            // 0,0 to 99,29.
            var _rectangle = new Rectangle(0, 0, this.Width - 1, this.Height - 1); //绘制矩形
            GraphicsPath _graphic_path = new GraphicsPath();
            // The arcs go clockwise from the top-left corner, each a quarter circle inside a
            // square of side twice the radius, and GraphicsPath joins consecutive arcs with
            // straight lines to form the edges. With radius 5 on that outline, the top-right arc
            // spans x 89 to 99.
            _graphic_path.AddArc(_rectangle.X, _rectangle.Y, arc_corner_radius * 2,
                    arc_corner_radius * 2, 180f, 90f);
            _graphic_path.AddArc(_rectangle.Right - arc_corner_radius * 2, _rectangle.Y, arc_corner_radius * 2,
                    arc_corner_radius * 2, 270f, 90f);
            _graphic_path.AddArc(_rectangle.Right - arc_corner_radius * 2, _rectangle.Bottom - arc_corner_radius * 2, arc_corner_radius * 2,
                    arc_corner_radius * 2, 0f, 90f);
            _graphic_path.AddArc(_rectangle.X, _rectangle.Bottom - arc_corner_radius * 2, arc_corner_radius * 2,
                    arc_corner_radius * 2, 90f, 90f);
            //封闭图形
            _graphic_path.CloseFigure();
            // Returns a new path on each call; OnPaint uses the same path for both fill and border
            // so they share one shape.
            return _graphic_path;
        }
    }
}
