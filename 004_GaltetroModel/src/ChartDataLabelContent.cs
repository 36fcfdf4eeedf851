using System;

namespace Galtetro.Model
{
    /// <summary>
    /// The parts a data label shows; several may be combined. The renderers read some parts under
    /// a second name, which is the same flag.
    /// </summary>
    [Flags]
    public enum ChartDataLabelContent
    {
        /// <summary>No part chosen: no data label.</summary>
        HideDataLabel = 0,
        SeriesName = 1,
        CategoryName = 2,
        Label = CategoryName,
        Value = 4,
        ValueValue = Value,
        DataPointValue = Value,
        ValuePercent = 8,
        PercentageOfWhole = ValuePercent
    }
}
