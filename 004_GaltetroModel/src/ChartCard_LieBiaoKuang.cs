namespace Galtetro.Model
{
    /// <summary>
    /// List box (列表框): the data source formula gives the values listed; the selected one feeds
    /// other charts' formulas.
    /// </summary>
    public class ChartCard_LieBiaoKuang : ChartCard
    {
        public string DataSourceFormula { get; set; }
    }
}
