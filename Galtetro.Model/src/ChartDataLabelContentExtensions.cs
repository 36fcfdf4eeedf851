namespace Galtetro.Model
{
    /// <summary>
    /// Flag arithmetic on a data label's parts.
    /// </summary>
    public static class ChartDataLabelContentExtensions
    {
        /// <summary>
        /// The parts without the given ones.
        /// </summary>
        public static ChartDataLabelContent RemoveFlag(this ChartDataLabelContent content, ChartDataLabelContent flags)
        {
            return content & ~flags;
        }
    }
}
