namespace Galtetro.Model
{
    /// <summary>
    /// A table's border lines: the body grid, the outer left and right edges, the outer top and
    /// bottom edges, and the second line under the header. InternalNumber names the preset
    /// (TableStyle0..3, NoLine) it came from.
    /// </summary>
    public class TableBorderStyle
    {
        public LineStyle BodyLine { get; set; } = LineStyle.Thin;
        public LineStyle LeftRightLine { get; set; } = LineStyle.Thin;
        public LineStyle UpDownLine { get; set; } = LineStyle.Thin;
        public LineStyle SecondLine { get; set; } = LineStyle.None;
        public int InternalNumber { get; set; }

        /// <summary>
        /// The preset of the number: 0 thin lines throughout, 1 thick outer edges, 2 thick top
        /// and bottom with a line under the header and no outer sides, 3 the same without body
        /// lines, 4 no lines.
        /// </summary>
        public static TableBorderStyle FromInternalNumber(int internalNumber)
        {
            switch (internalNumber)
            {
                case 1:
                    return new TableBorderStyle { LeftRightLine = LineStyle.Thick, UpDownLine = LineStyle.Thick, InternalNumber = 1 };
                case 2:
                    return new TableBorderStyle { LeftRightLine = LineStyle.None, UpDownLine = LineStyle.Thick, SecondLine = LineStyle.Thin, InternalNumber = 2 };
                case 3:
                    return new TableBorderStyle { BodyLine = LineStyle.None, LeftRightLine = LineStyle.None, UpDownLine = LineStyle.Thick, SecondLine = LineStyle.Thin, InternalNumber = 3 };
                case 4:
                    return new TableBorderStyle { BodyLine = LineStyle.None, LeftRightLine = LineStyle.None, UpDownLine = LineStyle.None, InternalNumber = 4 };
                default:
                    return new TableBorderStyle();
            }
        }
    }
}
