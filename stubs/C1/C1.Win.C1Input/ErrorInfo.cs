// Stands in for ComponentOne's C1.Win.C1Input.ErrorInfo: what a C1TextBox does with text it
// cannot parse.
namespace C1.Win.C1Input
{
    public class ErrorInfo
    {
        /// <summary>Whether a message box tells the user that the text could not be parsed.</summary>
        public bool ShowErrorMessage { get; set; } = true;
    }
}
