namespace Galtetro.Model
{
    /// <summary>
    /// A value of the wrong type for an operator or function (text where a number is needed).
    /// </summary>
    public class FormulaTypeMismatchException : FormulaException
    {
        public FormulaTypeMismatchException(string message) : base(message)
        {
        }
    }
}
