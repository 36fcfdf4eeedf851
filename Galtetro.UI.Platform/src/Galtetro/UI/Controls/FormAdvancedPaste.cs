/*
 * Builds a fixed dialog of three rows of column pairs: a combo of this table's columns beside a
 * combo of the source table's, each headed by a "（无）" entry. The caller sets FunctionName, both
 * tables and both pasted columns, then calls GuessMatchCols to fill and preselect the boxes. It
 * then calls ShowDialog and, on OK, reads GetResultFormula. OK closes the dialog only when at
 * least one row has a column on both sides.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Pastes a copied column into a column of this table as a conditional column formula
    /// (SumIf or VLookUp): the user pairs columns of this table with columns of the source table,
    /// and a source row counts for a row here when every pair holds equal values. The result is
    /// FunctionName([2:src:c1]=[4:dst:d1]AND…,[2:src:SrcCol]).
    /// </summary>
    public class FormAdvancedPaste
    {
        /// <summary>
        /// The number of pair rows; it also sizes the form, giving 56 + 3×30 + 40 = 186 pixels of
        /// client height.
        /// </summary>
        private const int PairCount = 3;
        private readonly List<ComboBox> _dstCombos = new List<ComboBox>();
        private readonly List<ComboBox> _srcCombos = new List<ComboBox>();

        public FormAdvancedPaste()
        {
            Form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false,
                ClientSize = new Size(420, 56 + PairCount * 30 + 40)
            };
            Form.Controls.Add(new Label { Text = "匹配条件（本表列 = 源表列，全部相等的行参与计算）：", Left = 12, Top = 14, AutoSize = true });
            for (int i = 0; i < PairCount; i++)
            {
                var top = 44 + i * 30;
                var dst = new ComboBox { Left = 12, Top = top, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
                var src = new ComboBox { Left = 228, Top = top, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
                // Format shows a column item by its CaptionDisplay; the "（无）" string passes
                // through unchanged.
                dst.Format += ShowCaption;
                src.Format += ShowCaption;
                _dstCombos.Add(dst);
                _srcCombos.Add(src);
                Form.Controls.Add(dst);
                Form.Controls.Add(new Label { Text = "=", Left = 204, Top = top + 4, AutoSize = true });
                Form.Controls.Add(src);
            }
            var ok = new Button { Text = "确定", Left = 252, Top = Form.ClientSize.Height - 34, Width = 75 };
            var cancel = new Button { Text = "取消", Left = 333, Top = Form.ClientSize.Height - 34, Width = 75, DialogResult = DialogResult.Cancel };
            // The OK button has no DialogResult of its own, so only this handler closes the
            // dialog. With no complete pair, the message shows and the dialog stays open.
            ok.Click += (s, e) =>
            {
                if (Pairs().Any())
                    Form.DialogResult = DialogResult.OK;
                else
                    MessageBox.Show(MessageBoxIcon.None, "请至少设置一个匹配条件。");
            };
            Form.Controls.Add(ok);
            Form.Controls.Add(cancel);
            Form.AcceptButton = ok;
            Form.CancelButton = cancel;
        }

        private static void ShowCaption(object sender, ListControlConvertEventArgs e)
        {
            var column = e.ListItem as Column;
            if (column != null)
                e.Value = column.CaptionDisplay;
        }

        public Form Form { get; }

        /// <summary>
        /// The formula function: "SumIf" or "VLookUp".
        /// </summary>
        public string FunctionName { get; set; }

        public Table SrcTable { get; set; }

        public Table DstTable { get; set; }

        public Column SrcCol { get; set; }

        public Column DstCol { get; set; }

        /// <summary>
        /// Fills the combo boxes with the two tables' columns and pairs the columns whose captions
        /// are equal, the pasted columns aside.
        /// </summary>
        public void GuessMatchCols()
        {
            // The pasted columns are left out on both sides, so neither can be chosen as a match
            // column.
            var dstCols = DstTable.Columns.Where(c => c != DstCol).ToList();
            var srcCols = SrcTable.Columns.Where(c => c != SrcCol).ToList();
            // Each column here pairs with the first source column of the same displayed caption,
            // and columns with an empty caption are skipped. Only the first three pairs are kept.
            // Two columns here sharing one caption both pair with the same source column.
            var guesses = dstCols
                .Select(d => new { d, s = srcCols.FirstOrDefault(s => s.CaptionDisplay == d.CaptionDisplay) })
                .Where(p => p.s != null && !string.IsNullOrEmpty(p.d.CaptionDisplay))
                .Take(PairCount).ToList();
            for (int i = 0; i < PairCount; i++)
            {
                Fill(_dstCombos[i], dstCols, i < guesses.Count ? guesses[i].d : null);
                Fill(_srcCombos[i], srcCols, i < guesses.Count ? guesses[i].s : null);
            }
        }

        private static void Fill(ComboBox combo, List<Column> columns, Column selected)
        {
            combo.Items.Clear();
            combo.Items.Add("（无）");
            foreach (var c in columns)
                combo.Items.Add(c);
            // The placeholder sits at index 0, so a column's combo index is its list index plus
            // one; a null selection picks the placeholder.
            combo.SelectedIndex = selected == null ? 0 : columns.IndexOf(selected) + 1;
        }

        public DialogResult ShowDialog()
        {
            return Form.ShowDialog();
        }

        private IEnumerable<KeyValuePair<Column, Column>> Pairs()
        {
            for (int i = 0; i < PairCount; i++)
            {
                var dst = _dstCombos[i].SelectedItem as Column;
                var src = _srcCombos[i].SelectedItem as Column;
                // A row with the placeholder on either side is skipped. The pair's Key is the
                // source column and its Value is this table's column.
                if (dst != null && src != null)
                    yield return new KeyValuePair<Column, Column>(src, dst);
            }
        }

        public string GetResultFormula()
        {
            // Take source table id 7, pairs (11, 21) and (12, 22), this table's id 9, pasted
            // source column 15 and SumIf. The result is
            // SumIf([2:7:11]=[4:9:21]AND[2:7:12]=[4:9:22],[2:7:15]).
            var condition = string.Join("AND", Pairs().Select(p =>
                string.Format("[2:{0}:{1}]=[4:{2}:{3}]", SrcTable.Id, p.Key.Id, DstTable.Id, p.Value.Id)));
            return string.Format("{0}({1},[2:{2}:{3}])", FunctionName, condition, SrcTable.Id, SrcCol.Id);
        }
    }
}
