using System;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The check results of one table, by what each check refers to: single cells, ranges, whole
    /// columns, header cells (the rows under them) and foot cells (by 1-based row and column).
    /// </summary>
    public class TableValidationInfo
    {
        public List<Tuple<Cell, ValidationResult>> Cells { get; } = new List<Tuple<Cell, ValidationResult>>();

        public List<Tuple<RangeOperand, ValidationResult>> Ranges { get; } = new List<Tuple<RangeOperand, ValidationResult>>();

        public List<Tuple<Column, ValidationResult>> Columns { get; } = new List<Tuple<Column, ValidationResult>>();

        public List<Tuple<Cell, ValidationResult>> HeaderCells { get; } = new List<Tuple<Cell, ValidationResult>>();

        public List<Tuple<TableTitleCell, int, int, ValidationResult>> Foots { get; } = new List<Tuple<TableTitleCell, int, int, ValidationResult>>();
    }
}
