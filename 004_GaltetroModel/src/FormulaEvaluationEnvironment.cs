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
    }
}
