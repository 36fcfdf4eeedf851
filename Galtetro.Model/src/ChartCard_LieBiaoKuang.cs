namespace Galtetro.Model
{
    /// <summary>
    /// List box (列表框): the data source formula gives the values listed; the selected one feeds
    /// other charts' formulas.
    /// </summary>
    public class ChartCard_LieBiaoKuang : ChartCard
    {
        public string DataSourceFormula { get; set; }

        /// <summary>
        /// The name other cards' formulas read the selected value under (GetValue("name")).
        /// </summary>
        public string ChartName { get; set; }

        public override string GetChartName()
        {
            return ChartName;
        }
    }
}
