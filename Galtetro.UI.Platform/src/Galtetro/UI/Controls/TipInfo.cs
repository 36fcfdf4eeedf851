namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A tooltip's content read from a tip text: the first line is the title, the lines after it
    /// the body; a one-line tip has only a body.
    /// </summary>
    public class TipInfo
    {
        public string Title { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// The tip of the text, or null when there is no text.
        /// </summary>
        public static TipInfo Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            int nl = text.IndexOf('\n');
            if (nl < 0)
                return new TipInfo { Title = string.Empty, Text = text };
            return new TipInfo { Title = text.Substring(0, nl).Trim(), Text = text.Substring(nl + 1).Trim() };
        }
    }
}
