/*
 * Extends the LiveCharts WinForms Cartesian chart so that mouse down, mouse up and double-click on
 * its inner drawn control are raised again as chart-level events, with the chart itself as sender.
 * The relay handlers are attached in OnHandleCreated, once the drawn control can be fetched. It
 * also double-buffers painting and keeps a colour property that is copied into BackColor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LiveChartsCore.SkiaSharpView.WinForms;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.Painting;

namespace Galtetro.UI.Platform
{
    public class CartesianChartEx : CartesianChart
    {
        protected const int WM_RBUTTONUP = 0x0205;
       
        public event ChartMouseEventHandler MouseDownHandle;
        public event ChartMouseEventHandler MouseUpHandle;
        public event ChartMouseEventHandler MouseDoubleClickHandle;

        public object PreviousRenderData;
        
        /// <summary>
        /// Setting the same colour again returns early, so BackColor is only assigned on a real
        /// change.
        /// </summary>
        public Color WpfChartBackcolor
        {
            get
            {
                return _wpfChartBackcolor;
            }
            set
            {
                if (_wpfChartBackcolor == value)
                {
                    return;
                }
                _wpfChartBackcolor = value;
                BackColor = value;
            }
        }
        protected Color _wpfChartBackcolor = Color.Black;

        public CartesianChartEx()
        {
            DoubleBuffered = true;
        }
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Mouse input lands on the control returned by GetDrawnControl, not on the chart, so
            // the chart's own mouse events would not see clicks on the plot.
            Control control = GetDrawnControl();
            control.MouseDown += Drawn_MouseDown;
            control.MouseUp += Drawn_MouseUp;
            control.MouseDoubleClick += Drawn_MouseDoubleClick;
        }
        /// <summary>
        /// Each relay swaps the sender for this chart and leaves the event args unchanged, so
        /// subscribers get coordinates relative to the drawn control.
        /// </summary>
        private void Drawn_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MouseDoubleClickHandle != null)
            {
                MouseDoubleClickHandle.Invoke(this, e);
            }
        }
        private void Drawn_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUpHandle != null)
            {
                MouseUpHandle.Invoke(this, e);
            }
        }
        private void Drawn_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseDownHandle != null)
            {
                MouseDownHandle.Invoke(this, e);
            }
        }

        public delegate void ChartMouseEventHandler(object sender, MouseEventArgs e);
    }
}
