/*
 * Turns the chart controls into System.Drawing images in one of two ways. One paints the control
 * as it is currently displayed into a bitmap. The other builds an off-screen SkiaSharp chart from
 * the same control, encodes it as PNG in memory and decodes that into a standalone bitmap. The
 * off-screen path copies size, legend settings and background from the control. Each call returns
 * a new bitmap that the caller owns and should dispose.
 */
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView.SKCharts;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;
using System.Drawing;
using System.IO;
using System.Windows.Media.Media3D;

namespace Galtetro.UI.Platform
{
    public static class ChartExtensions
    {
        /// <summary>
        /// 获取 Chart 的最新图像表示，可直接用于窗体显示
        /// </summary>
        /// <param name="chart">要获取图像的 Chart 对象</param>
        /// <returns>一个包含 Chart 最新图像的 Image 对象</returns>
        public static System.Drawing.Image GetChartImage(this CartesianChartEx chart)
        {
            // The bitmap takes the control's current Width and Height; if either is zero, the
            // Bitmap constructor throws ArgumentException.
            Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, chart.Width, chart.Height));
            return bitmap;
        }
        public static System.Drawing.Image GetChartImage(this PieChartEx chart)
        {
            Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, chart.Width, chart.Height));
            return bitmap;
        }
        public static System.Drawing.Image GetChartImageWithoutGUI(this CartesianChartEx chart)
        {
            // The SKCartesianChart is built from the control, with size, legend paint, position,
            // text size and background set explicitly, so the image can be rendered without the
            // control being shown.
            SKCartesianChart InMemrayChart = new SKCartesianChart(chart) { Width = chart.Width, Height = chart.Height, LegendTextPaint = chart.LegendTextPaint, LegendPosition = chart.LegendPosition, LegendTextSize = chart.LegendTextSize, Background = chart.WpfChartBackcolor.ToSKColor() };
            using (MemoryStream memoryStream = new MemoryStream())
            {
                InMemrayChart.SaveImage(memoryStream, SKEncodedImageFormat.Png);
                // SaveImage leaves the stream positioned at its end, so it is rewound before
                // decoding; otherwise the Bitmap constructor would find no data.
                memoryStream.Position = 0;
                // GDI+ keeps reading the source stream for the image's lifetime, so the decoded
                // image is copied into a bitmap that no longer depends on the stream.
                using (Bitmap source = new Bitmap(memoryStream))
                {
                    return new Bitmap(source);
                }
            }
        }
        public static System.Drawing.Image GetChartImageWithoutGUI(this PieChartEx chart)
        {
            SKPieChart InMemrayChart = new SKPieChart(chart) { Width = chart.Width, Height = chart.Height, LegendTextPaint = chart.LegendTextPaint, LegendPosition = chart.LegendPosition, LegendTextSize = chart.LegendTextSize, Background = chart.WpfChartBackcolor.ToSKColor() };
            using (MemoryStream memoryStream = new MemoryStream())
            {
                InMemrayChart.SaveImage(memoryStream, SKEncodedImageFormat.Png);
                memoryStream.Position = 0;
                using (Bitmap source = new Bitmap(memoryStream))
                {
                    return new Bitmap(source);
                }
            }
        }
    }
}
