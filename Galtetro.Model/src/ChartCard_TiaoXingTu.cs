namespace Galtetro.Model
{
    /// <summary>
    /// Bar chart (条形图).
    /// </summary>
    public class ChartCard_TiaoXingTu : ChartCard_CartesianChart
    {
    }
}
