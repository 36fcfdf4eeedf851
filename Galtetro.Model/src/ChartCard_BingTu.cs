namespace Galtetro.Model
{
    /// <summary>
    /// Pie chart (饼图).
    /// </summary>
    public class ChartCard_BingTu : ChartCard_Pie
    {
    }
}
