namespace Galtetro.Model
{
    /// <summary>
    /// Text box (文本框); it has no settings of its own.
    /// </summary>
    public class ChartCard_WenBenKuang : ChartCard
    {
    }
}
