using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The ledger's voucher list (凭证表) as a virtual table.
    /// </summary>
    public static class VoucherVirtualTableBuilder
    {
        public static readonly Id64 VoucherVirtualTableId = new Id64(-2);

        public static LedgerVirtualTable GetEmtpyTable()
        {
            return new LedgerVirtualTable(VoucherVirtualTableId, "凭证表", "日期", "凭证号", "摘要", "科目编码", "科目名称", "借方金额", "贷方金额");
        }
    }
}
