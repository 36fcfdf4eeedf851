namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The window for a table's control formula (the formula that locks, colours or warns on
    /// cells). Result is the formula, read after Closed when DialogResult is OK.
    /// </summary>
    public class FormControlFormula : FormulaTextForm
    {
        public FormControlFormula()
        {
            Text = "表格控制公式";
        }

        public string Result
        {
            get { return FormulaBox.Text; }
            set { FormulaBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// Starts a new edit: an empty formula.
        /// </summary>
        public void New()
        {
            Result = string.Empty;
        }
    }
}
