namespace Galtetro.Model
{
    /// <summary>
    /// A formula whose text does not follow the formula grammar.
    /// </summary>
    public class FormulaSyntaxException : FormulaException
    {
        public FormulaSyntaxException(string message) : base(message)
        {
        }
    }
}
