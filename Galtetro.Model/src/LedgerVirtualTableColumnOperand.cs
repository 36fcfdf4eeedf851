using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// The cells of a ledger virtual table's column, as a formula reads them.
    /// </summary>
    public class LedgerVirtualTableColumnOperand : CellsOperand
    {
        public LedgerVirtualTableColumnOperand(Column column) : base(column.Table.Rows.Select(r => column.Table[r.Index, column.Index]).ToList())
        {
        }
    }
}
