// Stands in for QuestPDF.Infrastructure.IContainer: a slot of the page layout that one element fills.
namespace QuestPDF.Infrastructure
{
    public interface IContainer
    {
    }
}
