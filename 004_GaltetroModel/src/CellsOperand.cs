using System.Collections.Generic;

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
    }
}
