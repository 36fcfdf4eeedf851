namespace Galtetro.Model
{
    /// <summary>
    /// A reference to a table, column or cell that does not exist (or a pasted reference that would fall outside the table).
    /// </summary>
    public class FormulaBadReferenceException : FormulaException
    {
        public FormulaBadReferenceException(string message) : base(message)
        {
        }
    }
}
