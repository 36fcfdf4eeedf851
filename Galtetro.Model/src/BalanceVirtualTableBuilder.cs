using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The ledger's account balance list (科目余额表) as a virtual table.
    /// </summary>
    public static class BalanceVirtualTableBuilder
    {
        public static readonly Id64 BalanceVirtualTableId = new Id64(-1);

        public static LedgerVirtualTable GetEmtpyTable()
        {
            return new LedgerVirtualTable(BalanceVirtualTableId, "科目余额表", "科目编码", "科目名称", "期初余额", "借方发生额", "贷方发生额", "期末余额");
        }
    }
}
