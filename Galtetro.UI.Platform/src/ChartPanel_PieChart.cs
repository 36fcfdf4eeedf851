using C1.Win.C1Report;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1TileControl;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;

using V2ChartView = LiveChartsCore.SkiaSharpView.WinForms.CartesianChart;


using V2CircleLayout = Galtetro.UI.Platform.SupportInnerRadiusRaido_PieSeries<double>;

namespace Galtetro.UI.Platform
{
}
