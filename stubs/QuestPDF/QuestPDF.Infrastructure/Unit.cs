// Stands in for QuestPDF.Infrastructure.Unit: the unit of page sizes and margins (PDF points).
namespace QuestPDF.Infrastructure
{
    public enum Unit
    {
        Point
    }
}
