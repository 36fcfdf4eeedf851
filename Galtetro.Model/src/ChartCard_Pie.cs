namespace Galtetro.Model
{
    /// <summary>
    /// Settings of pie and doughnut charts. The data source formula gives a table: column 0 the
    /// slice names, column 1 their values.
    /// </summary>
    public class ChartCard_Pie : ChartCard
    {
        public string DataSourceFormula { get; set; }
        public ChartLegendPosition LegendPosition { get; set; }
        public ChartDataLabelPosition DataLabelPosition { get; set; }
        public ChartDataLabelContent DataLabelContent { get; set; }
    }
}
