using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A table that is not in the project: the shape of a ledger's balance or voucher list, whose
    /// columns a ledger collect formula refers to by position.
    /// </summary>
    public class LedgerVirtualTable : Table
    {
        public LedgerVirtualTable(Id64 id, string name, params string[] captions) : base(null, null, id)
        {
            Name = name;
            Columns.Append(captions.Length);
            for (int i = 0; i < captions.Length; i++)
                Columns[i].Caption = captions[i];
        }

        public string Name { get; }
    }
}
