// Stands in for QuestPDF.Infrastructure.LicenseType: the licence the program declares.
namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community
    }
}
