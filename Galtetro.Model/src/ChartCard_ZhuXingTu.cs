namespace Galtetro.Model
{
    /// <summary>
    /// Column chart (柱形图).
    /// </summary>
    public class ChartCard_ZhuXingTu : ChartCard_CartesianChart
    {
    }
}
