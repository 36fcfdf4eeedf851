/*
 * Paints a vertical gradient panel with a divider line along its bottom edge, and hosts a single
 * row of round buttons that act as a one-choice selector. Callers hand over buttons through
 * PopuldateButtonList, which makes them child controls, routes their clicks back to
 * OnButtonClicked and positions them through DoLayout; DoLayout also reruns on every resize. The
 * selection lives in _selectedButton and changes through TrySelectButtonByValue,
 * CancelSelectButton or a permitted left click. Each of these unchecks and repaints the old
 * button, checks and repaints the new one, and calls SelectedValueChangedHandle; the value-based
 * paths call it only when the old and new button values differ.
 */
using C1.Win.C1SplitContainer;
using Galtetro.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class ChartPagePanelEx : C1SplitterPanel ,IButtonGroup
    {
        /// <summary>
        /// Start and end colors of the vertical gradient painted in OnPaintBackground, running from
        /// the top edge to the bottom edge.
        /// </summary>
        public Color TopColor;
        public Color BottomColor;
        /// <summary>
        /// PopuldateButtonList resizes every button to ButtonWidth by ButtonHeight, and DoLayout
        /// uses the same numbers to place them.
        /// </summary>
        public int ButtonWidth = 100;
        public int ButtonHeight = 30;
        /// <summary>
        /// Upper limits on the gaps DoLayout puts between buttons. Once the computed even spacing
        /// exceeds a limit, the gap is capped and the leftover space becomes equal outer margins.
        /// </summary>
        public int ButtonHSpaceMax = 30;
        public int ButtonVSpaceMax = 30;
        /// <summary>
        /// Buttons in display order; the index stored in each button's KeyData matches its position
        /// in this list.
        /// </summary>
        protected List<RoundButton_TransparentBackground> _buttonList = new List<RoundButton_TransparentBackground>();

        /// <summary>
        /// Current selection, or null. It is not reset by PopuldateButtonList, so it may refer to a
        /// disposed button; the deselect paths check IsDisposed before touching it.
        /// </summary>
        protected RoundButton_TransparentBackground _selectedButton = null;
        public System.Action SelectedValueChangedHandle;
        /// <summary>
        /// String form of the selected button's Operand value, or null when nothing is selected.
        /// </summary>
        public string SelectedButtonValue
        {
            get {
                if (_selectedButton != null)
                {
                    return _selectedButton.Value.ToStringOp().Value;
                }
                return null;
            }
        }
        public RoundButton_TransparentBackground SelectedButton
        {
            get
            {
                return _selectedButton;
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (LinearGradientBrush linearBrush = new LinearGradientBrush(ClientRectangle, TopColor, BottomColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(linearBrush, ClientRectangle);
            }
        }
        public Color BottomDividerLineColor;
        public int BottomDividerLineHeight = 1;
        /// <summary>
        /// Calls OnPaintBackground again after base painting, so the gradient is laid down before
        /// the divider. It then draws a line of width BottomDividerLineHeight across the full width
        /// at y = Bottom - BottomDividerLineHeight; in a 30-pixel-high panel with height 1, the
        /// line runs along row 29, the last visible row.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            OnPaintBackground(e);
            Rectangle rect = this.ClientRectangle;
            Point p1 = new Point( 0 ,rect.Bottom - BottomDividerLineHeight);
            Point p2 = new Point( rect.Right, p1.Y);
            using (Pen pen = new Pen(BottomDividerLineColor ,BottomDividerLineHeight ) )
            {
                e.Graphics.DrawLine(pen, p1, p2);
            }
        }
        public void PopuldateButtonList(List<RoundButton_TransparentBackground> buttonList)
        {
            // Layout is suspended so removing the old controls and adding the new buttons does not
            // trigger repeated layout passes; the finally block resumes layout even if a step
            // throws.
            this.SuspendLayout();
            try
            {
                // Children are copied out before Controls.Clear so each can be disposed
                // afterwards. This disposes every existing child, not only earlier buttons, and
                // the panel then owns the buttons passed in.
                var lst = new List<Control>(this.Controls.Count);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    lst.Add(this.Controls[i]);
                }
                this.Controls.Clear();
                foreach (var u in lst)
                {
                    u.Dispose();
                }
                _buttonList.Clear();
                _buttonList.AddRange(buttonList);
                for (int i = 0; i < _buttonList.Count; i++)
                {
                    var m = _buttonList[i];
                    m.Width = ButtonWidth;
                    m.Height = ButtonHeight;
                    // Placeholder position; DoLayout below assigns the real coordinates.
                    m.Location = new System.Drawing.Point(10, 10);
                    // KeyData records the caption and the button's index in _buttonList at the
                    // time of population.
                    m.KeyData = new ButtonKeyData()
                    {
                        ButtonName = m.Text,
                        ButtonIndex = i,
                    };
                    // Routes each button's mouse press back to this panel, so selection is decided
                    // here.
                    m.ButtonClickHandle = this.OnButtonClicked;
                    this.Controls.Add(m);
                }
                DoLayout();
            }
            finally
            {
                this.ResumeLayout();
            }
        }
        /// <summary>
        /// Clears the selection without picking a replacement. The handler is raised only when
        /// something was selected, and a disposed former button is not touched beyond dropping the
        /// reference.
        /// </summary>
        public void CancelSelectButton()
        {
            if (_selectedButton != null)
            {

                if (!_selectedButton.IsDisposed)
                {
                    _selectedButton.Checked = false;
                    _selectedButton.Invalidate();
                }
                _selectedButton = null;
                if (SelectedValueChangedHandle != null)
                {
                    SelectedValueChangedHandle();
                }
            }
        }
        /// <summary>
        /// 按照value的值找匹配项并选中，null值将默认选中第一个
        /// </summary>
        /// <param name="value"></param>
        public void TrySelectButtonByValue(Operand value)
        {
            // The previous selection is kept so the change check at the end can compare the old
            // and new values.
            var beSelectedBtn = _selectedButton;
            RoundButton_TransparentBackground prepareSelectBtn = null;
            // A null value, or a value that no button matches, falls back to the first button;
            // with an empty list the selection becomes null. For example, with buttons A, B and C,
            // value B selects the second button and value D selects the first.
            if (value == null)
            {
                if (_buttonList.Count > 0)
                {
                    prepareSelectBtn = _buttonList[0];
                }
            }
            else
            {
                // Matching uses Operand.Equal converted to bool. Buttons with a null Value are
                // skipped, and the first match in list order wins.
                var matchButton = _buttonList.FirstOrDefault(u => u.Value != null && u.Value.Equal(value).ToBool().Value);
                if (matchButton != null)
                {
                    prepareSelectBtn = matchButton;
                }
                else if (_buttonList.Count > 0)
                {
                    prepareSelectBtn = _buttonList[0];
                }
            }

            // Reselecting the same button, including going from null to null, does nothing and
            // raises no event.
            if (prepareSelectBtn == this._selectedButton) { return ; }

            if (_selectedButton != null)
            {
                if (!_selectedButton.IsDisposed)
                {
                    _selectedButton.Checked = false;
                    _selectedButton.Invalidate();
                }
                this._selectedButton = null ;
            }
            this._selectedButton = prepareSelectBtn;
            if (prepareSelectBtn != null)  
            {
                prepareSelectBtn.Checked = true;
                this._selectedButton.Invalidate();
            }

            if (this.SelectedValueChangedHandle != null) 
            {
                // IsButtonValueEquals counts a null button as equal only to another null button,
                // so going from or to no selection raises the event here.
                if (!IsButtonValueEquals(beSelectedBtn, _selectedButton))  //看选择项是否改变了才发起事件
                {
                    this.SelectedValueChangedHandle();
                }
            }
        }

        /// <summary>
        /// 相等返回真
        /// </summary>
        /// <param name="btn1"></param>
        /// <param name="btn2"></param>
        /// <returns></returns>
        protected static bool IsButtonValueEquals(RoundButton_TransparentBackground btn1, RoundButton_TransparentBackground btn2)
        {
            // If either button is null, the pair counts as equal only when both are null.
            if (btn1 == null || btn2 == null)
            {
                return btn1 == btn2;
            }
            // A null Value matches only another null Value; other values are compared with
            // Operand.Equal. Two distinct buttons carrying equal values therefore count as the
            // same selection.
            if (btn1.Value == null)
            {
                return btn2.Value == null;
            }
            if (btn1.Value != null && btn2.Value == null)
            {
                return false;
            }
            return btn1.Value.Equal(btn2.Value).ToBool().Value; 
        }

        /// <summary>
        /// Resizing reruns DoLayout so the buttons stay centered in the new size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            DoLayout();
        }
        /// <summary>
        /// 是否允许选择按钮改变
        /// </summary>
        /// <returns></returns>
        private bool IsAllowChangeSelectButton()
        {
            // With no delegate assigned, clicks never change the selection; only
            // TrySelectButtonByValue and CancelSelectButton can.
            if (this.AllowChangeSelectedButtonOnClick == null) { return false; }
            return this.AllowChangeSelectedButtonOnClick();
        }
        public Func<bool> AllowChangeSelectedButtonOnClick;
        public Action<RoundButton_TransparentBackground, MouseEventArgs> MouseRightClickButtonEventHandle;
        /// <summary>
        /// Called on the mouse press of any button. A right press goes only to
        /// MouseRightClickButtonEventHandle and leaves the selection alone. Any other press selects
        /// the target if AllowChangeSelectedButtonOnClick permits; pressing the already selected
        /// button does nothing, so a click can never clear the selection.
        /// </summary>
        public void OnButtonClicked(RoundButton_TransparentBackground target, MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Right)
            {
                if (this.MouseRightClickButtonEventHandle != null)
                {
                    MouseRightClickButtonEventHandle(target, mevent);
                }
            }else
            {
                if (this.IsAllowChangeSelectButton() == false) { return; }
                if (this._selectedButton == target) { return; }
                // Kept for the value comparison that decides whether to raise
                // SelectedValueChangedHandle.
                var old_select_button = this._selectedButton;
                if (_selectedButton != null)
                {
                    var old = _selectedButton;
                    if (old != null)
                    {
                        old.Checked = false;
                        old.Invalidate();
                    }
                }
                this._selectedButton = target;
                if (target != null)
                {
                    var u = target;
                    u.Checked = true;
                    u.Invalidate();
                }
                if (this.SelectedValueChangedHandle != null)
                {
                    if (!IsButtonValueEquals(old_select_button, this._selectedButton))  //看选择项是否改变了才发起事件
                    {
                        this.SelectedValueChangedHandle();
                    }
                }
            }
        }
        public void DoLayout()
        {
            this.SuspendLayout();
            try
            {
                // Returns inside the try block, so the finally block still resumes layout.
                if (_buttonList.Count == 0)
                {
                    return;
                }
                int width = this.Width;
                int height = this.Height;

                // All buttons go in one row: row is fixed at 1 and col equals the button count.
                int row = 1;
                int col = _buttonList.Count;
                int vspace = 0;
                int buttonVGap = 0;

                #region 计算垂直布局
                // With one row this is half the spare height; for example, height 60 and
                // ButtonHeight 30 give 15, which becomes the top margin. At 10 or below, the
                // margin is pinned at 10, so in a short panel the buttons extend past the bottom.
                // Above ButtonVSpaceMax the margin works out to the same half of the spare height;
                // height 100 gives 35.
                var compute_vspace = (height - row * this.ButtonHeight) / (row + 1);
                if (compute_vspace <= 10)
                {
                    vspace = 10;
                    buttonVGap = 10;
                }
                else if (compute_vspace > this.ButtonVSpaceMax)
                {
                    buttonVGap = this.ButtonVSpaceMax;
                    var by = height - row * ButtonHeight - (row - 1) * buttonVGap;
                    vspace = by / 2;
                }
                else
                {
                    vspace = compute_vspace;
                    buttonVGap = compute_vspace;
                }

                #endregion
                #region 计算水平布局
                int hspace = 0;
                int buttonHGap = 0;
                // Even spacing divides the spare width among col + 1 slots using integer division.
                // Width 400 with three 100-pixel buttons gives 25, so the buttons start at x 25,
                // 150 and 275, leaving 25 pixels on the right.
                var compute_hspace = (width - col * ButtonWidth) / (col + 1);
                // If the buttons do not fit, they start at the left edge with 10-pixel gaps, and
                // the last ones extend past the right edge.
                if (compute_hspace <= 0)
                {
                    hspace = 0;
                    buttonHGap = 10;
                }
                else if (compute_hspace <= 10)
                {
                    hspace = 10;
                    buttonHGap = 10;
                }
                else if (compute_hspace > this.ButtonHSpaceMax)
                {
                    // Width 500, three buttons and a limit of 30 give a computed spacing of 50.
                    // The gap is capped at 30, bx is 140 and hspace is 70, so the buttons start at
                    // x 70, 200 and 330, leaving 70 pixels on the right.
                    buttonHGap = ButtonHSpaceMax;
                    var bx = width - col * ButtonWidth - (col - 1) * buttonHGap;
                    hspace = bx / 2;
                }
                else
                {
                    hspace = compute_hspace;
                    buttonHGap = compute_hspace;
                }
                #endregion

                for (int r = 0; r < row; r++)
                {
                    for (int c = 0; c < col; c++)
                    {
                        // idx always stays below the button count here because col equals it; each
                        // button's x advances by ButtonWidth + buttonHGap.
                        int idx = r * col + c;
                        if (idx < _buttonList.Count)
                        {
                            int x = hspace + c * (ButtonWidth + buttonHGap);
                            int y = vspace + r * (ButtonHeight + buttonVGap);
                            _buttonList[idx].Location = new System.Drawing.Point(x, y);
                        }
                    }
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }
        /// <summary>
        /// IButtonGroup接口成员，为了标记透明背景，所以把背景色放这里了
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Color GetBackColor()
        {
            return this.BackColor;
        }
    }
}
