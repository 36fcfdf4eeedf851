using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The document editor: rich text with character and paragraph formats, the clipboard, and
    /// tables taken into the text. A check finds the taken tables whose text no longer matches
    /// the table.
    /// </summary>
    public class DocumentEditor
    {
        private const int IndentStep = 20;
        private readonly List<KeyValuePair<Table, string>> _tables = new List<KeyValuePair<Table, string>>();
        // The ranges (start, length) of the errors the last check found.
        private readonly List<KeyValuePair<int, int>> _errors = new List<KeyValuePair<int, int>>();

        public RichTextBox TextBox { get; } = new RichTextBox { Dock = DockStyle.Fill, AcceptsTab = true, HideSelection = false };

        private Font SelectionFont
        {
            get { return TextBox.SelectionFont ?? TextBox.Font; }
        }

        public void SetBold(bool bold)
        {
            SetStyle(FontStyle.Bold, bold);
        }

        public void SetItalic(bool italic)
        {
            SetStyle(FontStyle.Italic, italic);
        }

        private void SetStyle(FontStyle style, bool on)
        {
            var font = SelectionFont;
            TextBox.SelectionFont = new Font(font, on ? font.Style | style : font.Style & ~style);
        }

        public void GrowFont()
        {
            var font = SelectionFont;
            TextBox.SelectionFont = new Font(font.FontFamily, font.Size + 1, font.Style);
        }

        public void ShrinkFont()
        {
            var font = SelectionFont;
            TextBox.SelectionFont = new Font(font.FontFamily, Math.Max(1, font.Size - 1), font.Style);
        }

        public void Indent()
        {
            TextBox.SelectionIndent += IndentStep;
        }

        public void Unindent()
        {
            TextBox.SelectionIndent = Math.Max(0, TextBox.SelectionIndent - IndentStep);
        }

        /// <summary>
        /// Moves the first line of the paragraph left while its other lines stay.
        /// </summary>
        public void FirstIndentDecrease()
        {
            int step = Math.Min(IndentStep, TextBox.SelectionIndent);
            TextBox.SelectionIndent -= step;
            TextBox.SelectionHangingIndent += step;
        }

        public void Copy()
        {
            TextBox.Copy();
        }

        public void Cut()
        {
            TextBox.Cut();
        }

        public void Paste()
        {
            TextBox.Paste();
        }

        /// <summary>
        /// Takes the table opened last into the text at the caret, a line a row.
        /// </summary>
        public void ImportTable()
        {
            var table = Program.MainForm.CurrentTable;
            if (table == null)
            {
                MessageBox.Show(TextBox, "请先打开要引用的表格。", "引用表格");
                return;
            }
            var text = TableText(table);
            TextBox.SelectedText = text;
            _tables.Add(new KeyValuePair<Table, string>(table, text));
        }

        /// <summary>
        /// Puts a variable field at the caret, the caret inside it for the variable's name.
        /// </summary>
        public void InsertVariable()
        {
            TextBox.SelectedText = "{{}}";
            TextBox.SelectionStart -= 2;
        }

        /// <summary>
        /// Writes the taken table at the caret again from the table, in the format its text has.
        /// </summary>
        public void RefreshTableWithFormat()
        {
            int caret = TextBox.SelectionStart;
            for (int i = 0; i < _tables.Count; i++)
            {
                int start = TextBox.Text.IndexOf(_tables[i].Value, StringComparison.Ordinal);
                if (start >= 0 && caret >= start && caret <= start + _tables[i].Value.Length)
                {
                    Refresh(i, start);
                    return;
                }
            }
        }

        public Task RefreshAllTablesAndFormulas()
        {
            for (int i = 0; i < _tables.Count; i++)
            {
                int start = TextBox.Text.IndexOf(_tables[i].Value, StringComparison.Ordinal);
                if (start >= 0)
                    Refresh(i, start);
            }
            return Task.FromResult(0);
        }

        private void Refresh(int index, int start)
        {
            var table = _tables[index].Key;
            var text = TableText(table);
            TextBox.Select(start, _tables[index].Value.Length);
            TextBox.SelectedText = text;
            _tables[index] = new KeyValuePair<Table, string>(table, text);
        }

        /// <summary>
        /// Checks every taken table still in the text against its table: one whose table changed
        /// since is an error; the first error is selected.
        /// </summary>
        public Task StartValidate()
        {
            _errors.Clear();
            foreach (var taken in _tables)
            {
                int start = TextBox.Text.IndexOf(taken.Value, StringComparison.Ordinal);
                if (start >= 0 && TableText(taken.Key) != taken.Value)
                    _errors.Add(new KeyValuePair<int, int>(start, taken.Value.Length));
            }
            _errors.Sort((a, b) => a.Key.CompareTo(b.Key));
            if (_errors.Count == 0)
                MessageBox.Show(TextBox, "文档校验通过。", "文档校验");
            else
                TextBox.Select(_errors[0].Key, _errors[0].Value);
            return Task.FromResult(0);
        }

        public void PreviousError()
        {
            for (int i = _errors.Count - 1; i >= 0; i--)
                if (_errors[i].Key < TextBox.SelectionStart)
                {
                    TextBox.Select(_errors[i].Key, _errors[i].Value);
                    return;
                }
        }

        public void NextError()
        {
            foreach (var error in _errors)
                if (error.Key > TextBox.SelectionStart)
                {
                    TextBox.Select(error.Key, error.Value);
                    return;
                }
        }

        private static string TableText(Table table)
        {
            return string.Join("\n", table.Rows.Select(r => string.Join("\t", table.Columns.Select(c => table[r.Index, c.Index].GetDisplayValue(true))))) + "\n";
        }
    }
}
