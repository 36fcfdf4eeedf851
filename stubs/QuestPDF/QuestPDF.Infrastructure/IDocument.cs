// Stands in for QuestPDF.Infrastructure.IDocument: a document that composes its pages.
namespace QuestPDF.Infrastructure
{
    public interface IDocument
    {
        void Compose(IDocumentContainer container);
        DocumentMetadata GetMetadata();
        DocumentSettings GetSettings();
    }
}
