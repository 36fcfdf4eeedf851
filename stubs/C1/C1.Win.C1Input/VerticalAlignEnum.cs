// Stands in for ComponentOne's C1.Win.C1Input.VerticalAlignEnum: where text sits in a tall box.
namespace C1.Win.C1Input
{
    public enum VerticalAlignEnum
    {
        Top,
        Center
    }
}
