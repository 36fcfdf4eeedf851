/*
 * Adjusts the default SkiaSharp legend so that every marker geometry in its layout gets the same
 * width and height, DotSize, which defaults to 12. GetLayout lets the base class build the layout
 * and then, when the root is a StackLayout, walks it recursively with SetGeoSize.
 */
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.Drawing.Layouts;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView.SKCharts;
using LiveChartsCore.SkiaSharpView.Drawing.Layouts;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.VisualElements;

namespace Galtetro.UI.Platform
{
    internal class CustomChartLegend : SKDefaultLegend
    {
        protected float DotSize;
        public CustomChartLegend(float dotSize = 12)
        {
            DotSize = dotSize;
        }

        protected override Layout<SkiaSharpDrawingContext> GetLayout(Chart chart)
        {
            var layout = base.GetLayout(chart);
            // Layouts that are not a StackLayout are returned unchanged.
            var stackLayout = layout as StackLayout;
            if (stackLayout == null)
            {
                return layout;
            }

            SetGeoSize(stackLayout);
            return layout;
        }

        /// <summary>
        /// Recurses through stack children and container content; an element that is neither stops
        /// the descent after any resize, and null ends it at once.
        /// </summary>
        private void SetGeoSize(IDrawnElement element)
        {
            if (element == null)
            {
                return;
            }
            var bd = element as BoundedDrawnGeometry;
            if (bd != null)
            {
                bd.Width = DotSize;
                bd.Height = DotSize;
            }
            var stackLayout = element as StackLayout;
            if (stackLayout != null)
            {
                foreach (var c in stackLayout.Children)
                {
                    SetGeoSize(c);
                }
            }
            else
            {
                var c2 = element as Container;
                if (c2 == null)
                {
                    return;
                }
                SetGeoSize(c2.Content);
            }
        }
    }
}
