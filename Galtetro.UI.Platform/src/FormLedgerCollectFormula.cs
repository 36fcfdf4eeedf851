using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The window of the ledger-collect formula of a column: the formula text, a test run
    /// through TryRunFormulaHandle, and, after OK, the changed formula of the column.
    /// </summary>
    public class FormLedgerCollectFormula : FormulaTextForm
    {
        private string _initialValue = string.Empty;

        public FormLedgerCollectFormula()
        {
            Text = "账套采集公式";
            var test = new Button { Text = "试运行", AutoSize = true };
            test.Click += (s, e) => TryRun();
            Buttons.Controls.Add(test);
        }

        /// <summary>
        /// The column whose formula is edited.
        /// </summary>
        public Column Column { get; set; }

        /// <summary>
        /// The formula text; setting it also makes it the text the edit started from.
        /// </summary>
        public string Value
        {
            get { return FormulaBox.Text; }
            set
            {
                FormulaBox.Text = value ?? string.Empty;
                _initialValue = FormulaBox.Text;
            }
        }

        /// <summary>
        /// Evaluates a formula for the test run; throws when it is wrong.
        /// </summary>
        public Action<string> TryRunFormulaHandle { get; set; }

        public bool QueryValueChanged
        {
            get { return FormulaBox.Text != _initialValue; }
        }

        /// <summary>
        /// The edited column with its new formula, when the formula changed.
        /// </summary>
        public Dictionary<Column, string> ChangedFormula
        {
            get
            {
                var changed = new Dictionary<Column, string>();
                if (Column != null && QueryValueChanged) changed.Add(Column, FormulaBox.Text);
                return changed;
            }
        }

        private void TryRun()
        {
            if (TryRunFormulaHandle == null) return;
            try
            {
                TryRunFormulaHandle(FormulaBox.Text);
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.Information, "公式可以正常运行。", caption: Text, topMost: true);
            }
            catch (Exception ex)
            {
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.Error, "公式运行出错：" + ex.Message, caption: Text, topMost: true);
            }
        }
    }
}
