using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The ledger holds no data for the audit year that a collection asks for.
    /// </summary>
    public class UnExpectAuditYearException : Exception
    {
    }
}
