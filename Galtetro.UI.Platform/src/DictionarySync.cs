using System.Linq;
using System.Text.RegularExpressions;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The audit settings a table's title area carries.
    /// </summary>
    public static class DictionarySync
    {
        private static readonly Regex Year = new Regex(@"(19|20)\d\d");

        /// <summary>
        /// The audit year: the first year written in the title cell that names the closing date
        /// (截止日) or the period (期间), or in the cell after it; null when the title has none.
        /// </summary>
        public static int? GetAuditYear(Table table)
        {
            foreach (var row in table.Title.Rows)
            {
                var texts = row.Cells.Select(c => c.GetDisplayValue() ?? string.Empty).ToList();
                for (int i = 0; i < texts.Count; i++)
                {
                    if (!texts[i].Contains("截止日") && !texts[i].Contains("期间"))
                        continue;
                    var m = Year.Match(texts[i]);
                    if (!m.Success && i + 1 < texts.Count)
                        m = Year.Match(texts[i + 1]);
                    if (m.Success)
                        return int.Parse(m.Value);
                }
            }
            return null;
        }
    }
}
