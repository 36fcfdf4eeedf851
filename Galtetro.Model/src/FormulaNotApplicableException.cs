namespace Galtetro.Model
{
    /// <summary>
    /// An operation that does not apply to the formula (an unknown function, or a paste that needs another kind of formula).
    /// </summary>
    public class FormulaNotApplicableException : FormulaException
    {
        public FormulaNotApplicableException(string message) : base(message)
        {
        }
    }
}
