// Stands in for ComponentOne's C1.Win.C1Input.ParseEventArgs: lets a C1TextBox.Parsing handler
// turn the text into the value.
using System;

namespace C1.Win.C1Input
{
    public class ParseEventArgs : EventArgs
    {
        internal ParseEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
        public object Value { get; set; }
        public bool Succeeded { get; set; }
    }
}
