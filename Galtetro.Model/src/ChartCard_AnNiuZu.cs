namespace Galtetro.Model
{
    /// <summary>
    /// Button group (选项钮组): one button for each value of the data source formula; the selected
    /// one feeds other charts' formulas.
    /// </summary>
    public class ChartCard_AnNiuZu : ChartCard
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

        /// <summary>
        /// Size of each button in pixels.
        /// </summary>
        public int ButtonWidth { get; set; } = 100;
        public int ButtonHeight { get; set; } = 30;
    }
}
