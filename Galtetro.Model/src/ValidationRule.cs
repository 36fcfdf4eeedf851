namespace Galtetro.Model
{
    /// <summary>
    /// A check of a table: two formulas and the comparison that must hold between their values,
    /// with a note that says what is checked.
    /// </summary>
    public class ValidationRule
    {
        public string Note { get; set; }

        public string LeftExpr { get; set; }

        public string RightExpr { get; set; }

        public ValidationOperator Operator { get; set; }
    }
}
