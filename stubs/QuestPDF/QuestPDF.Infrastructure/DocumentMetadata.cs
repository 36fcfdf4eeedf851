// Stands in for QuestPDF.Infrastructure.DocumentMetadata: the PDF's information entries.
namespace QuestPDF.Infrastructure
{
    public class DocumentMetadata
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
    }
}
