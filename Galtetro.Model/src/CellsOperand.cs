using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that refers to table cells.
    /// </summary>
    public class CellsOperand : Operand
    {
        public IEnumerable<Cell> Cells { get; private set; }

        public CellsOperand(IEnumerable<Cell> cells)
        {
            Cells = cells;
        }

        /// <summary>
        /// The table the cells are in; null when there are none.
        /// </summary>
        public Table Table
        {
            get { return Cells.FirstOrDefault()?.Table; }
        }

        /// <summary>
        /// The indexes of the rows the cells are in, each once, in the cells' order.
        /// </summary>
        public IEnumerable<int> Rows
        {
            get { return Cells.Select(c => c.Row.Index).Distinct(); }
        }
    }
}
