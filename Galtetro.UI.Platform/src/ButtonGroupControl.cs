/*
 * Lays out a set of round toggle buttons in a centred grid inside a panel, keeps at most one of
 * them selected, and raises a callback when the selected button's value changes.
 * PopuldateButtonList disposes the old children and stamps each new button with a size, a font, a
 * key built from its text and index, and click and mouse-down hooks. It then calls DoLayout, which
 * also runs on every size change. Selection moves through clicks, TrySelectButton or
 * CancelSelectButton, and each of these unchecks the old button before checking the new one.
 * ChartPanel_ButtonGroup hosts the control, relays its selection changes and mouse presses in its
 * own coordinates, and exposes the selected key so the selection can be saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using Galtetro.UI.Controls;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    public class ButtonGroupControl : Panel, IButtonGroup
    {   
        /// <summary>
        /// Buttons in layout order. The index of a button here is its KeyData.ButtonIndex and also
        /// its grid cell r * max_col + c in DoLayout.
        /// </summary>
        protected List<ButtonGroupElement_RoundButton> _buttonList = new List<ButtonGroupElement_RoundButton>();
        /// <summary>
        /// The checked button, or null. It is compared by reference to skip a repeated selection,
        /// and by Value to decide whether SelectedValueChangedHandle fires.
        /// </summary>
        protected ButtonGroupElement_RoundButton _selectedButton;
        public Action SelectedValueChangedHandle;
        /// <summary>
        /// Receives presses on the panel itself and on any button. Presses on a button are first
        /// translated into this panel's client coordinates by Btn_MouseDown.
        /// </summary>
        public Action<MouseEventArgs> MouseDownEventHandle;

        public ButtonKeyData SelectedButtonKey { get { if (_selectedButton != null) return _selectedButton.KeyData; else return null; } }
        public Operand SelectedButtonValue { get { if (_selectedButton != null) return _selectedButton.Value; else return null; } }

        /// <summary>
        /// Button size is applied only in PopuldateButtonList, so changing it afterwards needs a
        /// re-populate; DoLayout reads it for spacing and column count.
        /// </summary>
        public int ButtonWidth = 100;
        public int ButtonHeight = 30;

        /// <summary>
        /// Caps the gap between columns, and also serves as the assumed edge margin when DoLayout
        /// counts how many columns fit.
        /// </summary>
        public int ButtonHSpaceMax = 30;
        public int ButtonVSpaceMax = 30;

        public ButtonGroupControl()
            : base()
        {
            this.DoubleBuffered = true;
            // With AutoScroll off, buttons that DoLayout places past the client area are clipped
            // rather than reachable by scrolling.
            this.AutoScroll = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEventHandle != null)
            {
                MouseDownEventHandle(e);
            }
        }

        /// <summary>
        /// Existing child controls are copied into ctlList before Controls.Clear and disposed
        /// afterwards, so that no collection is modified while it is being walked.
        /// </summary>
        public void PopuldateButtonList(List<ButtonGroupElement_RoundButton> buttonList)
        {
            // Layout is suspended while buttons are added; finally resumes it even if a button
            // setter throws.
            this.SuspendLayout();
            try
            {
                List<System.Windows.Forms.Control> ctlList = new List<System.Windows.Forms.Control>(this.Controls.Count);
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    ctlList.Add(this.Controls[i]);
                }
                Controls.Clear();
                foreach (var ctl in ctlList)
                {
                    ctl.Dispose();
                }


                // The selection is not reset here, so _selectedButton can still point at a
                // disposed button until the next selection call. CancelSelectButton and
                // TrySelectButton check IsDisposed for this reason.
                _buttonList.Clear();
                _buttonList.AddRange(buttonList);
                for (int i = 0; i < _buttonList.Count; i++)
                {
                    var btn = _buttonList[i];
                    btn.Width = ButtonWidth;
                    btn.Height = ButtonHeight;
                    // This placeholder position is overwritten by DoLayout at the end of the
                    // method.
                    btn.Location = new Point(10, 10);
                    btn.Font = new Font("微软雅黑", 9.0f);
                    // The key is built from the text and position: a third button titled "Q3" gets
                    // ButtonName "Q3" and ButtonIndex 2. TrySelectButton matches on this key first
                    // and on the name alone second.
                    btn.KeyData = new ButtonKeyData()
                    {
                        ButtonName = btn.Text,
                        ButtonIndex = i,
                    };

                    // Clicks go into the shared selection logic; presses are translated and
                    // re-raised through MouseDownEventHandle.
                    btn.ButtonClickHandle = OnButtonClicked;
                    btn.MouseDownEventHandle = Btn_MouseDown;
                    this.Controls.Add(btn);
                }
                DoLayout();
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Converts the button-relative point through screen coordinates into this panel's
        /// coordinates. For example, a press at (5,5) inside a borderless button located at (40,20)
        /// reaches the handler as (45,25).
        /// </summary>
        private void Btn_MouseDown(Control control, MouseEventArgs e)
        {
            if (MouseDownEventHandle == null)
                return;
            if (control == null)
                return;

            Point ptInScreen = control.PointToScreen(e.Location);
            Point ptInThisControl = this.PointToClient(ptInScreen);
            MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, ptInThisControl.X, ptInThisControl.Y, e.Delta);
            MouseDownEventHandle(new_e);
        }

        /// <summary>
        /// Clears the selection. Unlike TrySelectButton, it raises the callback whenever a button
        /// was selected, without comparing values; with nothing selected it does nothing.
        /// </summary>
        public void CancelSelectButton()
        {
            var oldBtn = _selectedButton;
            if (oldBtn != null)
            {
                // The old button may already be disposed by a re-populate, so it is only repainted
                // while still alive.
                if (!oldBtn.IsDisposed)
                {
                    oldBtn.Checked = false;
                    oldBtn.Invalidate();
                }
                _selectedButton = null;
                if (SelectedValueChangedHandle != null)
                    SelectedValueChangedHandle();
            }
        }

        /// <summary>
        /// Resolves the key in this order: equal KeyData first, then the same ButtonName, then the
        /// first button. A null key also picks the first button, so the selection becomes null only
        /// when the list is empty.
        /// </summary>
        public void TrySelectButton(ButtonKeyData key)
        {
            ButtonGroupElement_RoundButton newBtn = null;
            var oldBtn = _selectedButton;

            if (key == null)
            {
                if (_buttonList.Count > 0)
                    newBtn = _buttonList[0];
            }
            else
            {
                // KeyData is set for every button by PopuldateButtonList, so the lambda can call
                // Equals on it directly.
                var btn = _buttonList.FirstOrDefault(u => u.KeyData.Equals(key));
                if (btn != null)
                    newBtn = btn;
                else
                {
                    // This fallback lets a saved key find its button by name alone when Equals
                    // does not match it against the current list.
                    btn = _buttonList.FirstOrDefault(u=>string.Equals(u.KeyData.ButtonName, key.ButtonName));
                    if (btn != null)
                        newBtn = btn;
                    else
                    {
                        if(_buttonList.Count > 0)
                            newBtn = _buttonList[0];
                    }
                }
            }

            // The same button reference means no visual change and no callback.
            if (oldBtn == newBtn)
                return;

            if (oldBtn != null)
            {
                if (!oldBtn.IsDisposed)
                {
                    oldBtn.Checked = false;
                    oldBtn.Invalidate();
                }
                _selectedButton = null;
            }
            
            _selectedButton = newBtn;
            if (newBtn != null)
            {
                newBtn.Checked = true;
                _selectedButton.Invalidate();
            }

            // The callback fires only when the selected values differ. IsButtonValueEquals treats
            // a null button as equal only to another null button, so moving to or from no
            // selection raises it here.
            if (SelectedValueChangedHandle != null&& !IsButtonValueEquals(oldBtn,_selectedButton))
                SelectedValueChangedHandle();
        }

        /// <summary>
        /// A null button equals only another null button, so a change to or from no selection is
        /// notified.
        /// </summary>
        protected static bool IsButtonValueEquals(ButtonGroupElement_RoundButton btn1,ButtonGroupElement_RoundButton btn2)
        {
            // Two null buttons are equal and one null button is unequal. After that, a null Value
            // counts as equal only to another null Value.
            if ((btn1 == null) || (btn2 == null))
                return btn1 == btn2;
            if (btn1.Value == null && btn2.Value == null)
                return true;
            if (btn1.Value == null && btn2.Value != null)
                return false;
            if (btn1.Value != null && btn2.Value == null)
                return false;

            // Operand comparison yields a result that is turned into a bool. Two different buttons
            // carrying equal values count as no change, so switching between them raises no
            // callback.
            return btn1.Value.Equal(btn2.Value).ToBool().Value;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Re-centres the grid whenever the panel's size changes, including when the host panel
            // resizes it.
            DoLayout();
        }

        /// <summary>
        /// Selects the clicked button. Clicking the already selected button returns early, so a
        /// click can never clear the selection.
        /// </summary>
        public void OnButtonClicked(ButtonGroupElement_RoundButton target)
        {
            if (_selectedButton == target)
                return;

            var oldBtn = _selectedButton;
            if (_selectedButton != null)
            {
                var old = _selectedButton;
                old.Checked = false;
                old.Invalidate();
            }
            _selectedButton = target;
            if (target != null)
            {
                var newtarget = target;
                newtarget.Checked = true;
                newtarget.Invalidate();
            }

            // The callback fires only when old and new values differ, under the rules of
            // IsButtonValueEquals.
            if (SelectedValueChangedHandle != null && !IsButtonValueEquals(oldBtn,_selectedButton))
                SelectedValueChangedHandle();
        }

        public void DoLayout()
        {
            this.SuspendLayout();
            try
            {
                // The return still passes through finally, so ResumeLayout is always paired with
                // SuspendLayout.
                if (_buttonList.Count == 0)
                {
                    return;
                }
                int w = this.Width;
                int h = this.Height;

                // Counts the columns that fit when each button takes its width plus one maximum
                // gap, with one extra gap as a margin. For w=500, width 100 and gap 30:
                // (500-30)/130 = 3 columns.
                int max_col = (w - ButtonHSpaceMax) / (ButtonWidth + ButtonHSpaceMax);
                if (max_col >= _buttonList.Count)
                {
                    max_col = _buttonList.Count;
                }

                // Drops one column when n buttons with n-1 maximum gaps would reach the full
                // width.
                if ((max_col * (ButtonWidth + ButtonHSpaceMax) - ButtonHSpaceMax) >= w)
                    max_col--;
                // Forces at least one column, even when the panel is narrower than a button; this
                // also keeps the division below from dividing by zero.
                max_col = Math.Max(1, max_col);

                // Ceiling division: 7 buttons in 3 columns gives 7/3 = 2, and since 6 < 7 it
                // becomes 3 rows.
                int rowCount = _buttonList.Count / max_col;
                if (max_col * rowCount < _buttonList.Count)
                    rowCount++;

                // space_y is the top margin and space_y2 the gap between rows. Free height is
                // split into rowCount+1 equal gaps. If rows overflow, both are 0; if a gap exceeds
                // ButtonVSpaceMax, the row gap is capped and the rest is split above and below.
                // Example: h=300, rowCount=2, height 30 gives 240/3 = 80 > 30, so the gap is 30
                // and the top is (300-60-30)/2 = 105.
                int space_y = 0;
                int space_y2 = 0;
                {
                    int h_space_avaliable = h - rowCount * ButtonHeight;
                    int y_space_l = h_space_avaliable / (rowCount + 1);
                    if (y_space_l < 0)
                    {
                        space_y = 0;
                        space_y2 = 0;
                    }
                    else if (y_space_l > ButtonVSpaceMax)
                    {
                        space_y2 = ButtonVSpaceMax;
                        int rmd_space = h - rowCount * ButtonHeight - (rowCount - 1) * space_y2;
                        space_y = rmd_space / 2;
                    }
                    else
                    {
                        space_y = y_space_l;
                        space_y2 = y_space_l;
                    }
                }

                // The same scheme applies horizontally, but the gap between columns is never below
                // 10. When nothing is left over, the left margin is 0 with gaps of 10. Example:
                // w=500, 3 columns gives 200/4 = 50 > 30, so the gap is 30 and the left margin is
                // (500-300-60)/2 = 70, putting buttons at x = 70, 200 and 330.
                int space_x = 0;
                int space_x2 = 0;
                {
                    int h_space_avaliable = w - max_col * ButtonWidth;
                    int y_space_l = h_space_avaliable / (max_col + 1);
                    if (y_space_l <= 0)
                    {
                        space_x = 0;
                        space_x2 = 10;
                    }
                    else if (y_space_l <= 10)
                    {
                        space_x = 10;
                        space_x2 = 10;
                    }
                    else if (y_space_l > ButtonHSpaceMax)
                    {
                        space_x2 = ButtonHSpaceMax;
                        int rmd_space = w - max_col * ButtonWidth - (max_col - 1) * space_x2;
                        space_x = rmd_space / 2;
                    }
                    else
                    {
                        space_x = y_space_l;
                        space_x2 = y_space_l;
                    }
                }

                for (int r = 0; r < rowCount; r++)
                {
                    for (int c = 0; c < max_col; c++)
                    {
                        // Fills row by row. The last row may be partial and reuses the same column
                        // x positions, so it stays left-aligned with the rows above.
                        int i = r * max_col + c;
                        if (i < _buttonList.Count)
                        {
                            int x = space_x + c * (ButtonWidth + space_x2);
                            int y = space_y + r * (ButtonHeight + space_y2);
                            
                            _buttonList[i].Location = new Point(x, y);
                        }
                    }
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        public Color GetBackColor()
        {
            return this.BackColor;
        }

        /// <summary>
        /// Takes a point in this control's client coordinates and returns the last button in the
        /// list whose bounds contain it, or null.
        /// </summary>
        public ButtonGroupElement_RoundButton GetHitButton(Point pt)
        {
            for (int i = _buttonList.Count - 1; i >= 0; i--)
            {
                var btn = _buttonList[i];
                Rectangle rt = new Rectangle(btn.Left, btn.Top, btn.Width, btn.Height);
                if (rt.Contains(pt))
                {
                    return btn;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the children, disposes every listed button and then the panel itself; the
        /// control must not be used afterwards.
        /// </summary>
        public void Destroy()
        {
            this.Controls.Clear();
            for (int i = _buttonList.Count - 1; i >= 0; i--)
            {
                _buttonList[i].Dispose();
            }
            base.Dispose();
        }

    }

    /// <summary>
    /// Chart panel whose whole body is a ButtonGroupControl, bridging its selection and mouse
    /// events to the ChartPanelBase callbacks.
    /// </summary>
    public class ChartPanel_ButtonGroup : ChartPanelBase
    {
        protected ButtonGroupControl _buttonRenderControl;
        public ButtonGroupControl ButtonRenderControl { get { return _buttonRenderControl; } }

        public ChartPanel_ButtonGroup()
            : base()
        {
            _buttonRenderControl = new ButtonGroupControl();
            _buttonRenderControl.SelectedValueChangedHandle = OnSelectedButtonChanged;
            _buttonRenderControl.MouseDownEventHandle = _buttonRenderControl_MouseDownHandle;

            // A caption size of zero places the button control directly under the drag area in
            // ReLayoutAllControl.
            _captionAreaSetting.AreaSize = 0;//标题
            this.Controls.Add(_buttonRenderControl);
        }

        /// <summary>
        /// The incoming point is already relative to the button control. Only left and right
        /// presses are forwarded, re-based to this panel; other mouse buttons are ignored.
        /// </summary>
        private void _buttonRenderControl_MouseDownHandle(MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Right)
            {
                if (RightButtonClickCallback != null)
                {
                    Point ptInScreen = _buttonRenderControl.PointToScreen(e.Location);
                    Point ptInThisControl = this.PointToClient(ptInScreen);
                    MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, ptInThisControl.X, ptInThisControl.Y, e.Delta);
                    RightButtonClickCallback(this, new_e);
                }
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                if (LeftButtonClickCallback != null)
                {
                    Point ptInScreen = _buttonRenderControl.PointToScreen(e.Location);
                    Point ptInThisControl = this.PointToClient(ptInScreen);
                    MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, ptInThisControl.X, ptInThisControl.Y, e.Delta);
                    LeftButtonClickCallback(this, new_e);
                }
                return;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ReLayoutAllControl();
            // DoLayout is called explicitly as well, because ReLayoutAllControl returns without
            // touching the child when no setting is loaded or the caption is not on top.
            _buttonRenderControl.DoLayout();
        }

        /// <summary>
        /// Takes a point in panel coordinates. It returns the cursor of the button under it, or
        /// null when the point is outside the button control or between buttons.
        /// </summary>
        protected override Cursor OnGetChildControlCustor(Point point)
        {
            Rectangle rcl = new Rectangle(_buttonRenderControl.Left, _buttonRenderControl.Top, _buttonRenderControl.Width, _buttonRenderControl.Height);
            if (!rcl.Contains(point))
                return null;

            Point ptInScreen = this.PointToScreen(point);
            Point pt2 = _buttonRenderControl.PointToClient(ptInScreen); 
            var btn = _buttonRenderControl.GetHitButton(pt2);
            if (btn != null)
            {
                return btn.Cursor;
            }
            return null;
        }

        public override int GetMinHeight()
        {
            return 1;
        }

        public override int GetMinWidth()
        {
            return 1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            
            // The panel takes its parent's back colour when it has a parent, otherwise the card's
            // colour. Panel, chart and border all use that colour so the panel blends in.
            this.BackColor = Parent != null ? Parent.BackColor : setting.PanelBackColor;
            ChartPanelColor = BackColor;
            BorderColor = BackColor;
            ReLayoutAllControl();

            // Buttons are built only for a ChartCard_AnNiuZu card and only once a value-evaluation
            // callback is set; otherwise the control keeps its previous buttons.
            ChartCard_AnNiuZu btnChart = setting as ChartCard_AnNiuZu;
            if (btnChart == null)
                return;
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_ButtonGroup btnRender = new ChartRender_ButtonGroup();
            var btnOptions = btnRender.GetChartRenderSetting(btnChart, ChartDataSourceValueEvalCallback,GetFormulaFillInfoCallback);
            btnRender.Render(_buttonRenderControl, btnOptions);
        }

        /// <summary>
        /// Fits the button control below the drag and caption areas, inside the left and right
        /// padding; it acts only when the caption sits on top.
        /// </summary>
        protected void ReLayoutAllControl()
        {
            if (_chartSetting == null)
                return;

            if (_captionAreaSetting.Postion == CaptionAreaPosition.Top)
            {
                var renderRecr = GetPanelRectangle_OnNotMouseHoving();

                _buttonRenderControl.Left = renderRecr.X + _leftEdgePadding;
                _buttonRenderControl.Top = renderRecr.Y + _dragAreaSetting.AreaHeight + _captionAreaSetting.AreaSize;
                _buttonRenderControl.Height = renderRecr.Height - _buttonRenderControl.Top;
                _buttonRenderControl.Width = renderRecr.Width - _leftEdgePadding - _rightEdgePadding;
            }
        }
        
        /// <summary>
        /// Forwards a selection change with this panel as sender and the new button's Value, or
        /// null when nothing is selected.
        /// </summary>
        protected void OnSelectedButtonChanged()
        {
            if (SelectedValueChangedHandle != null)
                SelectedValueChangedHandle(this, _buttonRenderControl.SelectedButtonValue);
        }

        public override object GetCacheDataOnLeaveChartView()
        {

            // Caches the key rather than the value, so SetSelectedValue can later match it by key
            // or by name.
            return _buttonRenderControl.SelectedButtonKey;
        }

        public override object GetSelectedValue()
        {
            return _buttonRenderControl.SelectedButtonKey;
        }

        public override void SetSelectedValue(object value)
        {
            // Anything that is not a ButtonKeyData, including null, clears the selection instead
            // of picking a default.
            ButtonKeyData keyd = value as ButtonKeyData;
            if(keyd == null)
            {
                _buttonRenderControl.CancelSelectButton();
                return;
            }
            _buttonRenderControl.TrySelectButton(keyd);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _buttonRenderControl.Destroy();
            // The field is nulled, so no member that touches the button control may run after
            // OnDestroy.
            _buttonRenderControl = null;
        }

        public override Image ExportImage_AsPDFSubImage()
        {
            // Renders the button control to its own bitmap, then places it at the control's offset
            // on a transparent panel-sized bitmap; the background and caption are not painted.
            Bitmap btn_bmp = new Bitmap(_buttonRenderControl.Width, _buttonRenderControl.Height);
            _buttonRenderControl.DrawToBitmap(btn_bmp, new Rectangle(0, 0, _buttonRenderControl.Width, _buttonRenderControl.Height));
            Bitmap bmp = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                PaintEventArgs pe = new PaintEventArgs(g, new Rectangle(0, 0, this.Width, this.Height));
                g.DrawImage(btn_bmp, _buttonRenderControl.Left, _buttonRenderControl.Top);
            }
            return bmp;
        }
    }
}
