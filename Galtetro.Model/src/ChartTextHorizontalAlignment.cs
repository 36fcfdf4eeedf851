namespace Galtetro.Model
{
    /// <summary>
    /// Where a chart's caption sits across its header.
    /// </summary>
    public enum ChartTextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
