namespace Galtetro.Model
{
    /// <summary>
    /// One chart on a dashboard page; each chart type has its own subclass with its settings.
    /// </summary>
    public abstract class ChartCard
    {
        /// <summary>
        /// Id of the colour style (ChartStyleManager) the chart is drawn with.
        /// </summary>
        public int ChartStyleId { get; set; }
    }
}
