namespace Galtetro.Model
{
    /// <summary>
    /// Where the data labels stand relative to their column, bar or slice.
    /// </summary>
    public enum ChartDataLabelPosition
    {
        None,
        Inside,
        InsideCenter,
        OutsideEnd,
        // The names a chart type conversion and the settings forms use for the same places.
        InCenter = InsideCenter,
        InEnd = Inside,
        End = OutsideEnd,
        TopEnd = OutsideEnd,
        BottomEnd = Inside,
        Center = InsideCenter
    }
}
