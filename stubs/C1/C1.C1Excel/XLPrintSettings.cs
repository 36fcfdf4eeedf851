// Stands in for ComponentOne's C1.C1Excel.XLPrintSettings: the printed page header and footer,
// in Excel's header codes (&L, &C, &R, &P ...).
namespace C1.C1Excel
{
    public class XLPrintSettings
    {
        public string Header { get; set; }
        public string Footer { get; set; }
    }
}
