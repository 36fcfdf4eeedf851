namespace Galtetro.Model
{
    /// <summary>
    /// Line chart (折线图).
    /// </summary>
    public class ChartCard_ZheXianTu : ChartCard_CartesianChart
    {
    }
}
