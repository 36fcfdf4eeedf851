namespace Galtetro.Model
{
    /// <summary>
    /// A formula value outside the range its function takes.
    /// </summary>
    public class FormulaBadValueException : FormulaException
    {
        public FormulaBadValueException(string message) : base(message)
        {
        }
    }
}
