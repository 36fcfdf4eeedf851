using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Reads the clipboard as a table.
    /// </summary>
    public static class ClipboardUtil
    {
        /// <summary>
        /// The clipboard's text as rows of cell texts: rows split at line breaks, cells at tabs, a
        /// cell in double quotes (as Excel writes one holding a tab, a line break or a quote) taken
        /// whole with "" read as ". Callable from any thread; the clipboard is read on an STA
        /// thread, as Windows requires.
        /// </summary>
        public static List<List<object>> GetClipboardAsTable()
        {
            string text = null;
            var reader = new Thread(() => text = Clipboard.GetText());
            reader.SetApartmentState(ApartmentState.STA);
            reader.Start();
            reader.Join();

            var rows = new List<List<object>>();
            if (string.IsNullOrEmpty(text))
                return rows;
            var row = new List<object>();
            var cell = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"' && cell.Length == 0)
                {
                    // A quoted cell runs to the quote that is not doubled.
                    for (i++; i < text.Length; i++)
                    {
                        if (text[i] != '"')
                            cell.Append(text[i]);
                        else if (i + 1 < text.Length && text[i + 1] == '"')
                            cell.Append(text[++i]);
                        else
                            break;
                    }
                }
                else if (c == '\t')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<object>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            // Text that does not end with a line break still ends its last row.
            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
