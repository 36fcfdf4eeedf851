using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    // Stand-in: tables collect their rows from a ledger on the finance server, which is not
    // rebuilt here, so no table can collect.
    /// <summary>
    /// Collection of ledger rows into whole tables.
    /// </summary>
    public abstract class TableCollectorAbstract
    {
        public static bool CanCollect(Table table)
        {
            return false;
        }
    }
}
