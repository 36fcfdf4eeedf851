namespace Galtetro.Model
{
    /// <summary>
    /// Stacked column chart (堆积柱形图).
    /// </summary>
    public class ChartCard_DuiJiZhuXingTu : ChartCard_CartesianChart
    {
    }
}
