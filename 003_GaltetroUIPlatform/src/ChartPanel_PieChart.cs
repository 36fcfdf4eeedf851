using C1.Win.C1Report;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1TileControl;
using Galtetro.Model;
using Galtetro.Core;
using Galtetro.UI.Controls;
using Galtetro.AccounterReport;
using Galtetro.AccountSystem;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using Galtetro.UI.LedgerComponents;

using V1ChartView = Galtetro.UI.Platform.ChartView;
using V2ChartView = LiveChartsCore.SkiaSharpView.WinForms.CartesianChart;

using V1CircleLayout_Base = Galtetro.UI.Platform.ChartView_ChartRenderLayout_Base;
using V2CircleLayout_Base = LiveChartsCore.ILineSeries<double>;

using V1CircleLayout = Galtetro.UI.Platform.ChartView_ChartRenderLayout_CircularChart;
using V1CircleChartRenderLayoutData = Galtetro.UI.Platform.ChartView_ChartRenderLayout_CircularChartRenderData;
using V2CircleLayout = Galtetro.UI.Platform.SupportInnerRadiusRaido_PieSeries<double>;

namespace Galtetro.UI.Platform
{
}
