// Stands in for QuestPDF's document container: the pages a document composes.
using System.Collections.Generic;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    internal class DocumentContainer : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = new List<PageDescriptor>();
    }
}
