namespace Galtetro.Model
{
    /// <summary>
    /// Progress ring (进度环): the data source formula gives one value, read as a fraction.
    /// </summary>
    public class ChartCard_JinDuHuan : ChartCard
    {
        public string DataSourceFormula { get; set; }
    }
}
