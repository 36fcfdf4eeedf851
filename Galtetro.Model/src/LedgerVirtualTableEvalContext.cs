using System;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// How a ledger collect formula reads the ledger's virtual tables: the column (by its
    /// position as id) of the balance and of the voucher table, or null when there is none.
    /// </summary>
    public class LedgerVirtualTableEvalContext
    {
        public Func<Id64, CellsOperand> BalanceTable_ResolveColumn { get; set; }

        public Func<Id64, CellsOperand> VoucherTable_ResolveColumn { get; set; }
    }
}
