using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The audit year a ledger collection needs is missing or unreasonable.
    /// </summary>
    public class InvalidAuditYearException : Exception
    {
        public InvalidAuditYearException(string message) : base(message)
        {
        }
    }
}
