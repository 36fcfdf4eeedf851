using System;

namespace Galtetro.Model
{
    /// <summary>
    /// The parts a data label shows; several may be combined. The renderers, the settings forms
    /// and the type conversion name some parts differently; each such name is the same flag.
    /// </summary>
    [Flags]
    public enum ChartDataLabelContent
    {
        /// <summary>No part chosen: no data label.</summary>
        HideDataLabel = 0,
        None = HideDataLabel,
        SeriesName = 1,
        CategoryName = 2,
        Label = CategoryName,
        Value = 4,
        ValueValue = Value,
        SeriesValue = Value,
        DataPointValue = Value,
        ValuePercent = 8,
        PercentageOfWhole = ValuePercent,
        Percentage = ValuePercent
    }
}
