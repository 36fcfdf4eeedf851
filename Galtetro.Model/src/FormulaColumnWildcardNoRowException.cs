namespace Galtetro.Model
{
    /// <summary>
    /// A column reference read at the current row ([列,*] or a column in a row formula) when the referred table has no such row.
    /// </summary>
    public class FormulaColumnWildcardNoRowException : FormulaException
    {
        public FormulaColumnWildcardNoRowException(string message) : base(message)
        {
        }
    }
}
