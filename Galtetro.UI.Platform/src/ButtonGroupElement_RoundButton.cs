/*
 * A flat WinForms button with rounded corners that paints itself in one of three colour sets,
 * checked, hover or normal, chosen in OnPaint from two flags. Mouse enter and leave set the hover
 * flag and repaint at once, while the Checked setter only stores its flag, so whoever changes it
 * must invalidate the button. The click-style overrides are empty, so the button acts on mouse
 * down, where it calls ButtonClickHandle and then MouseDownEventHandle. ButtonKeyData is a key
 * that compares by button name and index.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    public class ButtonGroupElement_RoundButton : Button
    {
        /// <summary>
        /// Group passed to the constructor; stored here and not read by any code in this class.
        /// </summary>
        IButtonGroup _parentGroup = null;
        /// <summary>
        /// Set by mouse enter and cleared by mouse leave; OnPaint reads it only while the button is
        /// not checked.
        /// </summary>
        bool _isHotOver = false;
        /// <summary>
        /// Backing flag for Checked; in OnPaint it takes precedence over hover.
        /// </summary>
        bool _isChecked = false;

        public ButtonKeyData KeyData { get; set; }

        public Galtetro.Model.Operand Value { get; set; }

        /// <summary>
        /// Called from OnMouseDown with this button, before MouseDownEventHandle; when null, mouse
        /// down does nothing here.
        /// </summary>
        public Action<ButtonGroupElement_RoundButton> ButtonClickHandle = null;
        public Action<Control, MouseEventArgs> MouseDownEventHandle = null;


        /// <summary>
        /// Radius in pixels of each corner arc in GetRegionPath; each arc is drawn in a square
        /// twice this size, so 5 gives 10x10 corner boxes.
        /// </summary>
        private int _cornerRadius = 5;
        public int CornerRadius
        {
            get
            {
                return _cornerRadius;
            }
            set
            {
                _cornerRadius = value;
            }
        }

        /// <summary>
        /// Transparent means "not set": while hovering, OnPaint keeps the normal colour for any
        /// hover colour still Transparent, so setting only HotOverBackColor changes just the fill.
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
        /// All three normal colours default to white, so text is white on white until at least one
        /// of them is changed.
        /// </summary>
        private Color _normalBorderColor = Color.White;
        public Color NormalBorderColor
        {
            get
            {
                return _normalBorderColor;
            }
            set
            {
                _normalBorderColor = value;
            }
        }

        private Color _normalBackColor = Color.White;
        public Color NormalBackColor
        {
            get
            {
                return _normalBackColor;
            }
            set
            {
                _normalBackColor = value;
            }
        }

        private Color _normalTextColor = Color.White;
        public Color NormalTextColor
        {
            get
            {
                return _normalTextColor;
            }
            set
            {
                _normalTextColor = value;
            }
        }


        /// <summary>
        /// Checked colours are used whenever the button is checked, whether or not the pointer is
        /// over it.
        /// </summary>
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


        /// <summary>
        /// Setting this only records the state; the new colours appear at the next repaint, such as
        /// a caller's Invalidate or the next mouse enter or leave.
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
                //不要马上刷新按钮，因为需要成组刷新按钮
            }
        }

        /// <summary>
        /// Pen width of the rounded outline drawn in OnPaint; no member of this class changes it.
        /// </summary>
        private int _borderSize = 1;

        /// <summary>
        /// The flat style with a zero border keeps the base button from drawing its own frame
        /// beside the custom rounded outline.
        /// </summary>
        public ButtonGroupElement_RoundButton(IButtonGroup parent)
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;

            _parentGroup = parent;

            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// base.OnPaint is not called, so everything visible is drawn here, in this order: control
        /// background, rounded fill, centred text, and the outline last so it stays on top of the
        /// fill and text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Color borderColor = _normalBorderColor;
            Color backColor = _normalBackColor;
            Color textColor = _normalTextColor;

            if (_isChecked)
            {
                textColor = _checkedTextColor;
                backColor = _checkedBackColor;
                borderColor = _checkedBorderColor;
            }
            else
            {
                textColor = _normalTextColor;
                backColor = _normalBackColor;
                borderColor = _normalBorderColor;

                // Hover colours apply only in the unchecked branch, so a checked button looks the
                // same whether or not the pointer is over it.
                if (_isHotOver)
                {
                    if (HotOverBackColor != Color.Transparent) { backColor = _hotOverBackColor; }
                    if (HotOverTextColor != Color.Transparent) { textColor = _hotOverTextColor; }
                    if (HotOverBorderColor != Color.Transparent) { borderColor = _hotOverBorderColor; }
                }
            }



            // Fills the whole client area with the control's BackColor so the corners outside the
            // rounded path show that colour instead of the state fill.
            using (SolidBrush b = new SolidBrush(this.BackColor))
            {
                Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
                e.Graphics.FillRectangle(b, rect);
            }

            // Anti-aliasing is turned on after the plain rectangle fill and before the curved fill
            // and outline, which are the parts that need smooth edges.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            var pth = GetRegionPath();
            using (SolidBrush b = new SolidBrush(backColor))
            {
                e.Graphics.FillPath(b, pth);
            }


            using (SolidBrush b = new SolidBrush(textColor))
            {
                Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
                // Shrinks the text box by one pixel on each side; an 80x30 button gets a 78x28 box
                // at (1,1), with the text centred both ways in it.
                rect.Inflate(-1, -1);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(this.Text, this.Font, b, rect, format);
            }


            using (Pen p = new Pen(borderColor, _borderSize))
            {
                e.Graphics.DrawPath(p, pth);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Records the hover state and repaints so the hover colours show.
            base.OnMouseEnter(e);
            _isHotOver = true;
            Invalidate();
        }
        /// <summary>
        /// Clears the hover state and repaints so the normal colours return.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _isHotOver = false;
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }


        /// <summary>
        /// Empty overrides that do not call the base method, so the Click, DoubleClick, MouseUp and
        /// MouseClick events are not raised from them; the button's action happens in OnMouseDown.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
        }

        protected override void OnDoubleClick(EventArgs e)
        {
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
        }



        /// <summary>
        /// Runs for any mouse button, because mevent.Button is not checked, and does not call
        /// base.OnMouseDown; ButtonClickHandle always runs before MouseDownEventHandle.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            {
                if (ButtonClickHandle != null)
                {
                    ButtonClickHandle(this);
                }
            }

            if (MouseDownEventHandle != null)
            {
                MouseDownEventHandle(this, mevent);
            }
        }



        #region Drawing Helpers
        /// <summary>
        /// Builds the rounded outline from four 90-degree arcs, top-left (180), top-right (270),
        /// bottom-right (0) and bottom-left (90); GraphicsPath joins consecutive arcs with straight
        /// lines and CloseFigure adds the left edge.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath GetRegionPath()
        {
            System.Drawing.Drawing2D.GraphicsPath pth = new System.Drawing.Drawing2D.GraphicsPath();

            int nCornerRadius = CornerRadius;

            // Using Width-1 and Height-1 keeps the right and bottom of the one-pixel outline
            // inside the control; for a 100x30 button with radius 5, the top-right arc box starts
            // at x=89 and is 10x10.
            Rectangle r = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            pth.AddArc(r.X, r.Y, nCornerRadius * 2, nCornerRadius * 2, 180, 90);
            pth.AddArc(r.Right - nCornerRadius * 2, r.Y, nCornerRadius * 2, nCornerRadius * 2, 270, 90);
            pth.AddArc(r.Right - nCornerRadius * 2, r.Bottom - nCornerRadius * 2, nCornerRadius * 2, nCornerRadius * 2, 0, 90);
            pth.AddArc(r.X, r.Bottom - nCornerRadius * 2, nCornerRadius * 2, nCornerRadius * 2, 90, 90);
            pth.CloseFigure();
            return pth;
        }
        #endregion
    }

    /// <summary>
    /// Identifies a button by name and index; two instances are equal when both fields match.
    /// </summary>
    public class ButtonKeyData
    {
        public String ButtonName;
        public int ButtonIndex;

        public override bool Equals(object obj)
        {
            ButtonKeyData otherObj = obj as ButtonKeyData;
            if (otherObj != null)
            {
                // String == compares ordinally, and two null names count as equal.
                if (this.ButtonName == otherObj.ButtonName && this.ButtonIndex == otherObj.ButtonIndex)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // A null argument or one of another type is never equal.
            return false;
        }

        public override int GetHashCode()
        {
            if (ButtonName != null)
            {
                // Combining the hashes with OR still gives equal keys equal hashes, and a null
                // name falls back to the index hash alone, which matches Equals treating two null
                // names as equal.
                return ButtonName.GetHashCode() | ButtonIndex.GetHashCode();
            }
            else
            {
                return ButtonIndex.GetHashCode();
            }
        }
    }
}
