namespace Galtetro.Model
{
    /// <summary>
    /// Smooth line chart (平滑折线图).
    /// </summary>
    public class ChartCard_PingHuaZheXianTu : ChartCard_CartesianChart
    {
    }
}
