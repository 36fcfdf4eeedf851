namespace Galtetro.Model
{
    /// <summary>
    /// Settings of the charts drawn on x/y axes (lines, columns, rows). The data source formula
    /// gives a table: column 0 the categories, each further column one series.
    /// </summary>
    public class ChartCard_CartesianChart : ChartCard
    {
        public string DataSourceFormula { get; set; }
        public ChartLegendPosition LegendPosition { get; set; }
        public bool ShowGridLineY { get; set; }
        public ChartDataLabelPosition DataLabelPosition { get; set; }
        public ChartDataLabelContent DataLabelContent { get; set; }
    }
}
