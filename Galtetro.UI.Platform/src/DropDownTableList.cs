using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The values of a table list formula (TableListOperand) in a ListDropDown: the value column
    /// of the listed table's rows.
    /// </summary>
    public class DropDownTableList : DropDownSimpleList
    {
        public DropDownTableList(DropDownEditor editor, bool isChecked) : base(editor, isChecked)
        {
        }

        public new TableListOperand Op { get; set; }

        protected override IEnumerable<string> GetValues()
        {
            if (Op?.Table == null)
                return Enumerable.Empty<string>();
            return Enumerable.Range(0, Op.Table.RowsCount)
                .Select(r => Op.Table.GetCellValue(r, Op.ValueColumn)?.ToStringOp().Value ?? string.Empty);
        }
    }
}
