// Stands in for ComponentOne's C1.Win.C1Report namespace, which the program imports but takes no type
// from: this internal class only makes the namespace exist, and collides with no name in use.
namespace C1.Win.C1Report
{
    internal static class C1ReportNamespacePlaceholder
    {
    }
}
