// Stands in for ComponentOne's C1.Win.C1Input.DropDownStyle: whether a drop-down control's text
// can be typed in.
namespace C1.Win.C1Input
{
    public enum DropDownStyle
    {
        Default,
        /// <summary>The text is only chosen from the list.</summary>
        DropDownList
    }
}
