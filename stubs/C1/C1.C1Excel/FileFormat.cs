// Stands in for ComponentOne's C1.C1Excel.FileFormat: the file format C1XLBook.Save writes.
namespace C1.C1Excel
{
    public enum FileFormat
    {
        /// <summary>An Office Open XML workbook (.xlsx).</summary>
        OpenXml
    }
}
