using System;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// What a formula is evaluated against: the resolver that finds referred tables, the table
    /// the formula belongs to and the row it is evaluated at (a column formula is evaluated once
    /// a row; -1 when there is no current row), and the data references of its text.
    /// </summary>
    public class FormulaEvaluationEnvironment
    {
        public FormulaReferenceResolver Resolver { get; set; }

        public Table HostTable { get; set; }

        public int RowIndex { get; set; } = -1;

        public DataReferenceManager RefManager { get; set; }

        public DataReferenceEvaluationContext RefEvalContext { get; set; }

        /// <summary>
        /// Whether the formula is evaluated in a ticket (form) rather than a table or chart.
        /// </summary>
        public bool IsInTicketEnvironment { get; set; }

        public bool IsFormulaComeFromTable { get; set; }

        /// <summary>
        /// The table row a ticket cell's formula is evaluated at.
        /// </summary>
        public Row TicketCellRefTableRow { get; set; }

        public Id64 CurrentUserId { get; set; }

        /// <summary>
        /// The value selected in the dashboard chart of the name, for GetValue; null outside a
        /// dashboard.
        /// </summary>
        public Func<string, Operand> GetChartInputValueCallback { get; set; }
    }
}
