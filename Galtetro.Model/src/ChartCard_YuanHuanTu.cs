namespace Galtetro.Model
{
    /// <summary>
    /// Doughnut chart (圆环图).
    /// </summary>
    public class ChartCard_YuanHuanTu : ChartCard_Pie
    {
    }
}
