namespace Galtetro.Model
{
    /// <summary>
    /// Combined chart (组合图): the first LineCount series are lines, the others columns.
    /// </summary>
    public class ChartCard_ZuHeTu : ChartCard_CartesianChart
    {
        public int LineCount { get; set; } = 1;
    }
}
