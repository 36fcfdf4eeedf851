namespace Galtetro.Model
{
    /// <summary>
    /// Stacked bar chart (堆积条形图).
    /// </summary>
    public class ChartCard_DuiJiTiaoXingTu : ChartCard_CartesianChart
    {
    }
}
