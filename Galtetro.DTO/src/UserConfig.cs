namespace Galtetro.DTO
{
    /// <summary>
    /// What the user has set: how tables behave while typing, what the status bar shows, the
    /// colours tables are drawn with and where signatures go in a table's foot.
    /// </summary>
    public class UserConfig
    {
        /// <summary>
        /// Whether Enter on the last row adds a row.
        /// </summary>
        public bool AutoRowAdd { get; set; } = true;

        /// <summary>
        /// Whether the status bar shows the sum, count and average of the selected numbers.
        /// </summary>
        public bool AutoNumSet { get; set; } = true;

        /// <summary>
        /// Formulas are worked out on opening a table only up to this many rows.
        /// </summary>
        public int RowsApplyFormulaAuto { get; set; } = 5000;

        public TableStyle TableStyle { get; } = new TableStyle();

        public SignatureStyle SignatureStyle { get; } = new SignatureStyle();
    }
}
