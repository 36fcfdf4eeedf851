// Stands in for ComponentOne's C1.Win.C1Input.ParseEventHandler: the handler of C1TextBox.Parsing.
namespace C1.Win.C1Input
{
    public delegate void ParseEventHandler(object sender, ParseEventArgs e);
}
