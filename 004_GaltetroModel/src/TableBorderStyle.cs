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
    }
}
