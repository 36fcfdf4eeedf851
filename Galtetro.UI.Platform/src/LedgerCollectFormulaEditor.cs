using System;
using C1.Win.C1Ribbon;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Edits the ledger-collect formula of a table column in its own window (View) while the
    /// table's cells can be clicked to insert references.
    /// </summary>
    public class LedgerCollectFormulaEditor
    {
        public LedgerCollectFormulaEditor()
        {
            View.Closed += (s, e) => Closed?.Invoke(this, e);
        }

        public event EventHandler Closed;

        public FormLedgerCollectFormula View { get; } = new FormLedgerCollectFormula();

        public bool IsEditing
        {
            get { return View.IsEditing; }
        }

        /// <summary>
        /// Starts a new edit: no column, an empty formula, no test run.
        /// </summary>
        public void New()
        {
            View.Column = null;
            View.Value = string.Empty;
            View.TryRunFormulaHandle = null;
        }

        public void ShowEditor(C1RibbonForm owner, Table table, Column column)
        {
            View.Column = column;
            View.Text = "账套采集公式 - " + table.GetCanonicalName() + " [" + column.Caption + "]";
            View.Show(owner);
        }

        public void InsertRefTextAndFocus(string text)
        {
            View.InsertRefTextAndFocus(text);
        }

        public void RemoveRefAtPos()
        {
            View.RemoveRefAtPos();
        }

        public bool UseWildcard()
        {
            return View.UseWildcard();
        }
    }
}
