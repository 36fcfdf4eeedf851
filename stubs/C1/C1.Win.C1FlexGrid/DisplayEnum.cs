// Stands in for ComponentOne's C1.Win.C1FlexGrid.DisplayEnum: what a cell shows of its text and image:
// Stack puts a left image beside the text.
namespace C1.Win.C1FlexGrid
{
    public enum DisplayEnum
    {
        TextOnly,
        ImageOnly,
        Stack
    }
}
