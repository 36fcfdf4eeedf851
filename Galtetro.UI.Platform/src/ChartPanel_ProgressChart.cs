/*
 * Three pie-chart panels that share ChartPanel_PieChart's layout and export and differ only in how
 * they render. Each OnPopuldate calls the base first, so colours and chart bounds are set before
 * anything is rendered. It then casts the setting to its own card type and stops if the cast fails
 * or no eval callback is set. The progress ring also resizes its centre label whenever the chart
 * control's size changes, from the same GetCenterLabelSuggestSize used at render time. The other
 * two both use ChartRender_PieChart and set PieRenderType and a PushOut of 6 before rendering.
 */
using System;
using System.Linq;
using C1.Win.C1Report;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1TileControl;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;

using V2ChartView = LiveChartsCore.SkiaSharpView.WinForms.PieChart;


using V2CircleLayout = Galtetro.UI.Platform.SupportInnerRadiusRaido_PieSeries<double>;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Progress ring whose centre label font size follows the chart size.
    /// </summary>
    public class ChartPanel_JinDuHuan : ChartPanel_PieChart
    {
        /// <summary>
        /// Font size bounds for the centre label. The maximum is checked before the minimum, so if
        /// TextMinSize were above TextMaxSize the minimum would win: with max 10, min 12 and a
        /// suggested 25, the result goes 25 → 10 → 12.
        /// </summary>
        public float TextMaxSize = 35;
        public float TextMinSize = 12;

        public ChartPanel_JinDuHuan()
        {
            // Each resize recomputes the centre label size so the text keeps its scale.
            _chartRenderControl.SizeChanged += _chartRenderControl_SizeChanged;
        }

        private void _chartRenderControl_SizeChanged(object sender, EventArgs e)
        {
            // Only series of type SupportInnerRadiusRaido_PieSeries<double> marked IsAsCenterLabel
            // are resized; all other series keep their label size.
            foreach (var s in _chartRenderControl.Series)
            {
                var pieSer = s as SupportInnerRadiusRaido_PieSeries<double>;
                if (pieSer == null)
                    continue;
                if(pieSer.IsAsCenterLabel)
                {
                    double size = GetCenterLabelSuggestSize();
                    pieSer.DataLabelsSize = size;
                    _chartRenderControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Takes a quarter of the radius, clamped to the range TextMinSize to TextMaxSize. Example:
        /// a 220x300 chart gives radius 100 and size 25; a 100-wide chart gives 10, raised to 12.
        /// </summary>
        protected double GetCenterLabelSuggestSize()
        {
            int w = _chartRenderControl.Width;
            int h = _chartRenderControl.Height;
            // Subtracts 20 pixels from the shorter side before halving. A chart under 20 pixels
            // gives a negative radius, which the TextMinSize clamp then raises.
            float raid = (Math.Min(w, h) - 20) * 0.5f;
            double suggestSize = raid * 0.01f * 25;
            if (suggestSize > TextMaxSize)
                suggestSize = (double)TextMaxSize;
            if (suggestSize < TextMinSize)
                suggestSize = (double)TextMinSize;
            return suggestSize;
        }

        protected override void OnPopuldate(Model.ChartCard setting)
        {
            base.OnPopuldate(setting);

            ChartCard_JinDuHuan btnChart = setting as ChartCard_JinDuHuan;
            if (btnChart == null)
                return;
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_ProgressGauge pieRender = new ChartRender_ProgressGauge();
            var btnOptions = pieRender.GetChartRenderSetting(btnChart, ChartDataSourceValueEvalCallback);
            // The label size is taken from the chart's bounds as base.OnPopuldate has just laid
            // them out.
            pieRender.Render(_chartRenderControl, btnOptions, GetCenterLabelSuggestSize());
        }
    }

    /// <summary>
    /// Same renderer as ChartPanel_BingTu; only the PieRenderType set before rendering differs.
    /// </summary>
    public class ChartPanel_YuanHuanTu : ChartPanel_PieChart
    {
        public ChartPanel_YuanHuanTu()
        {
        }

        protected override void OnPopuldate(Model.ChartCard setting)
        {
            base.OnPopuldate(setting);

            ChartCard_YuanHuanTu btnChart = setting as ChartCard_YuanHuanTu;
            if (btnChart == null)
                return;
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_PieChart pieRender = new ChartRender_PieChart();
            ChartRenderSetting_PieChart btnOptions = pieRender.GetChartRenderSetting(btnChart, ChartDataSourceValueEvalCallback);
            // Set after GetChartRenderSetting, so this value replaces whatever render type that
            // call filled in.
            btnOptions.PieRenderType = PieChartRenderType.YuanHuanTu;
            // Fixed push-out passed to the pie renderer.
            btnOptions.PushOut = 6;
            pieRender.Render(_chartRenderControl, btnOptions);
        }
    }

    /// <summary>
    /// Renders with PieChartRenderType.Pie and the same push-out of 6 as ChartPanel_YuanHuanTu.
    /// </summary>
    public class ChartPanel_BingTu : ChartPanel_PieChart
    {
        public ChartPanel_BingTu()
        {
        }

        protected override void OnPopuldate(Model.ChartCard setting)
        {
            base.OnPopuldate(setting);

            ChartCard_BingTu btnChart = setting as ChartCard_BingTu;
            if (btnChart == null)
                return;
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_PieChart pieRender = new ChartRender_PieChart();
            ChartRenderSetting_PieChart btnOptions = pieRender.GetChartRenderSetting(btnChart, ChartDataSourceValueEvalCallback);
            btnOptions.PieRenderType = PieChartRenderType.Pie;
            btnOptions.PushOut = 6;
            pieRender.Render(_chartRenderControl, btnOptions);
        }
    }
}
