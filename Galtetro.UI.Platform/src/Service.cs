using System.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Clean-up of pasted text before it is spread over the cells.
    /// </summary>
    public class Service
    {
        public static Service Current { get; } = new Service();

        /// <summary>
        /// Drops the line break that ends copied rows and tells whether the rows have unequal
        /// numbers of tab-separated fields, in which case some values may land in the wrong
        /// column or be lost.
        /// </summary>
        public (string, bool) FixContent(string content)
        {
            string text = (content ?? string.Empty).Replace("\r\n", "\n").TrimEnd('\n');
            bool ragged = text.Split('\n').Select(l => l.Split('\t').Length).Distinct().Count() > 1;
            return (text.Replace("\n", "\r\n"), ragged);
        }
    }
}
