// Stands in for QuestPDF.Infrastructure.IDocumentContainer: what a document adds its pages to.
namespace QuestPDF.Infrastructure
{
    public interface IDocumentContainer
    {
    }
}
