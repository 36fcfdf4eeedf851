// Stands in for ComponentOne's C1.Win.C1Input.FormatTypeEnum: how a C1TextBox formats its value.
namespace C1.Win.C1Input
{
    public enum FormatTypeEnum
    {
        /// <summary>The value's own ToString().</summary>
        DefaultFormat,
        /// <summary>The CustomFormat string.</summary>
        CustomFormat
    }
}
