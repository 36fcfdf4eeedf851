// Stands in for ComponentOne's C1.Win.C1FlexGrid.C1FlexGrid: the grid control the program places
// on its forms; all its work is done by C1FlexGridBase.
namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : C1FlexGridBase
    {
    }
}
