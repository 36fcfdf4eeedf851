// Stands in for ComponentOne's C1.Win.C1FlexGrid.VisualStyle: the look of the grid; Custom draws with the Styles as set.
namespace C1.Win.C1FlexGrid
{
    public enum VisualStyle
    {
        Custom
    }
}
