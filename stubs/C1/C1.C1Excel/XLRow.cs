// Stands in for ComponentOne's C1.C1Excel.XLRow: a sheet row's height.
namespace C1.C1Excel
{
    public class XLRow
    {
        /// <summary>The height in twips; negative keeps Excel's default.</summary>
        public int Height { get; set; } = -1;
    }
}
