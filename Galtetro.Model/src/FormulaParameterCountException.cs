namespace Galtetro.Model
{
    /// <summary>
    /// A function called with more or fewer parameters than it takes.
    /// </summary>
    public class FormulaParameterCountException : FormulaException
    {
        public FormulaParameterCountException(string message) : base(message)
        {
        }
    }
}
