// Stands in for ComponentOne's C1.Win.C1FlexGrid.Editor namespace, which the code imports but
// takes no type from; it only has to exist.
namespace C1.Win.C1FlexGrid.Editor
{
    internal static class EditorNamespace
    {
    }
}
