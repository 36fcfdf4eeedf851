using System;

namespace Galtetro.Model
{
    /// <summary>
    /// A formula that cannot be parsed, translated or evaluated; the message says why.
    /// </summary>
    public class FormulaException : Exception
    {
        public FormulaException(string message) : base(message)
        {
        }
    }
}
