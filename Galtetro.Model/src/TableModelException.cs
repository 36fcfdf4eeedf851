using System;

namespace Galtetro.Model
{
    /// <summary>
    /// A table change the model refuses, with the reason to show the user.
    /// </summary>
    public class TableModelException : Exception
    {
        public TableModelException(string message) : base(message)
        {
        }
    }
}
