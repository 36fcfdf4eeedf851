using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// A row of a table's title or foot: its cells, one a column, and its height.
    /// </summary>
    public class TableFootRow
    {
        public List<TableTitleCell> Cells { get; set; } = new List<TableTitleCell>();

        public int Height { get; set; } = TableFoot.DefaultRowHeight;
    }
}
