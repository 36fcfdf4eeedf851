using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// A table of values with named columns, as Table(), TableH() and TableCross() give it.
    /// </summary>
    public class DataTableOperand : Operand
    {
        private readonly IList<string> _columnNames;
        private readonly IList<Operand[]> _rows;

        /// <param name="rows">One array a row, one value a column; a missing or null value is an empty cell.</param>
        public DataTableOperand(IList<string> columnNames, IList<Operand[]> rows)
        {
            _columnNames = columnNames;
            _rows = rows;
        }

        public int ColsCount
        {
            get { return _columnNames.Count; }
        }

        public int RowsCount
        {
            get { return _rows.Count; }
        }

        public string GetColumnName(int col)
        {
            return _columnNames[col];
        }

        /// <summary>
        /// The cell's value, or null for an empty cell.
        /// </summary>
        public Operand GetCellValue(int row, int col)
        {
            Operand[] values = _rows[row];
            return col < values.Length ? values[col] : null;
        }
    }
}
