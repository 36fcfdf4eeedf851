// Stands in for ComponentOne's C1.Win.C1FlexGrid.NodeTypeEnum: where Node.AddNode puts the new node.
namespace C1.Win.C1FlexGrid
{
    public enum NodeTypeEnum
    {
        FirstChild,
        LastChild,
        NextSibling,
        PreviousSibling
    }
}
