namespace Galtetro.Model
{
    /// <summary>
    /// A formula calling a function the engine does not have.
    /// </summary>
    public class FormulaFunctionNotExistException : FormulaException
    {
        public FormulaFunctionNotExistException(string message) : base(message)
        {
        }
    }
}
