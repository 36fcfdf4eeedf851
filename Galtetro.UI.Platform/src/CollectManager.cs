using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    // Stand-in: cells collect their amounts from a ledger on the finance server, which is not
    // rebuilt here, so no table can collect.
    /// <summary>
    /// Collection of ledger amounts into single cells.
    /// </summary>
    public static class CollectManager
    {
        public static bool CanCollect(Table table)
        {
            return false;
        }
    }
}
