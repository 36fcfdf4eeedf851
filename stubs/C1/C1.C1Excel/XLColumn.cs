// Stands in for ComponentOne's C1.C1Excel.XLColumn: a sheet column's width and visibility.
namespace C1.C1Excel
{
    public class XLColumn
    {
        /// <summary>The width in twips; negative keeps Excel's default.</summary>
        public int Width { get; set; } = -1;
        public bool Visible { get; set; } = true;
    }
}
