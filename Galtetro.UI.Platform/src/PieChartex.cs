/*
 * Wraps the LiveCharts WinForms pie chart: it turns on double buffering, keeps a color property
 * that also sets BackColor, and re-raises mouse down, up and double-click from its inner drawn
 * control as its own events. Those handlers are attached in OnHandleCreated, so the events fire
 * only once the control's handle has been created.
 */
using System.ComponentModel;
using Galtetro.Model;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;

namespace Galtetro.UI.Platform
{
    public class PieChartEx : LiveChartsCore.SkiaSharpView.WinForms.PieChart
    {
        protected const int WM_RBUTTONUP = 0x205;

        protected System.Drawing.Color _wpfChartBackcolor = System.Drawing.Color.Black;

        public PieChartEx()
        {
            this.DoubleBuffered = true;            
        }

        /// <summary>
        /// Hidden from the designer's property grid; it holds whatever a caller stores there, and
        /// the class itself never reads it.
        /// </summary>
        [Browsable(false)]
        public object PreviousRenderData;

        public System.Drawing.Color WpfChartBackcolor
        {
            get
            {
                return _wpfChartBackcolor;
            }
            set
            {
                if (_wpfChartBackcolor == value)
                    return;
                _wpfChartBackcolor = value;
                // Changing the color also sets BackColor; setting the same color again does
                // nothing.
                this.BackColor = value;
            }
        }

        public delegate void ChartMouseEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

        /// <summary>
        /// Raised only when the inner drawn control gets the matching mouse event; with no
        /// subscriber the event is dropped.
        /// </summary>
        public event ChartMouseEventHandler MouseDownHandle;
        public event ChartMouseEventHandler MouseUpHandle;
        public event ChartMouseEventHandler MouseDoubleClickHandle;

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            // Mouse input reaches the inner drawn control, not this wrapper, so handlers attach to
            // it once the handle exists.
            System.Windows.Forms.Control ctrl = this.GetDrawnControl();
            ctrl.MouseDown += Drawn_MouseDown;
            ctrl.MouseUp += Drawn_MouseUp;
            ctrl.MouseDoubleClick += Drawn_MouseDoubleClick;
        }

        /// <summary>
        /// Each forwarder passes this chart as sender rather than the inner control, so subscribers
        /// receive the PieChartEx itself.
        /// </summary>
        private void Drawn_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseDoubleClickHandle != null)
                MouseDoubleClickHandle(this, e);
        }

        private void Drawn_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseUpHandle != null)
                MouseUpHandle(this, e);
        }

        private void Drawn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseDownHandle != null)
                MouseDownHandle(this, e);
        }
    }
}
