namespace Galtetro.Model
{
    /// <summary>
    /// Where a chart shows its legend.
    /// </summary>
    public enum ChartLegendPosition
    {
        NotShow,
        Top,
        Bottom,
        Left,
        Right
    }
}
