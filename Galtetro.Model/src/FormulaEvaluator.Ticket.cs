using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Formulas of a ticket: their references are cells of the ticket's design grid, [A,3] a cell
    /// (column letter, 1-based design row), [A,3:B,5] a range and [A] the column's data rows.
    /// They are worked out on the values the ticket shows, and written as Excel formulas over the
    /// sheet a ticket is exported to.
    /// </summary>
    public partial class FormulaEvaluator
    {
        /// <summary>
        /// The formula as an Excel formula (no leading "="): a design row r is sheet row
        /// rowToSheetRow(r), and a column's data rows are dataRowsCount rows from sheet row
        /// dataRowStart (rows from 0).
        /// </summary>
        /// <param name="firstOutputRow">The sheet row the ticket's block starts at; the row converters already count it.</param>
        /// <exception cref="FormulaBadReferenceException">A reference is not a cell of the grid.</exception>
        public string TicketExportExcel(int firstOutputRow, int dataRowStart, int dataRowsCount, Func<int, int> rowToSheetRow)
        {
            return ExcelText(Root, col => Tuple.Create(col, dataRowStart, dataRowStart + dataRowsCount - 1), rowToSheetRow);
        }

        /// <summary>
        /// As TicketExportExcel for a 混合表: getColumnSetting(column) gives the column and the
        /// first and last sheet rows of its detail range, fixedRowToSheetRow the sheet row of a
        /// fixed design row.
        /// </summary>
        public string TicketExportExcel_MixTicket(int firstOutputRow, Func<int, Tuple<int, int, int>> getColumnSetting, Func<int, int> fixedRowToSheetRow)
        {
            return ExcelText(Root, getColumnSetting, fixedRowToSheetRow);
        }

        /// <summary>
        /// The formula's value in a ticket: cellValue(row, column) is the value shown at a row of
        /// the ticket (rows as designRowToRow gives them); [A] reads the dataRowsCount rows from
        /// dataRowStart.
        /// </summary>
        public object EvaluateTicket(Func<int, int, object> cellValue, int dataRowStart, int dataRowsCount, Func<int, int> designRowToRow)
        {
            var text = Text(Root, (r, sb) =>
            {
                var cells = TicketCells(r, col => Tuple.Create(col, dataRowStart, dataRowStart + dataRowsCount - 1), designRowToRow);
                var values = new List<string>();
                for (int row = cells[0]; row <= cells[2]; row++)
                    for (int col = cells[1]; col <= cells[3]; col++)
                        values.Add(Literal(cellValue(row, col)));
                sb.Append(string.Join(",", values));
            });
            return new FormulaEvaluator(text).EvaluateToOperand().Evaluate();
        }

        private static string Literal(object value)
        {
            if (value == null)
                return "\"\"";
            if (value is double || value is int || value is long || value is decimal || value is float)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return "\"" + value.ToString().Replace("\"", "\"\"") + "\"";
        }

        private string ExcelText(Node n, Func<int, Tuple<int, int, int>> columnRows, Func<int, int> rowToSheetRow)
        {
            Func<Node, string> inner = a => ExcelText(a, columnRows, rowToSheetRow);
            switch (n.Kind)
            {
                case 'r':
                    var c = TicketCells(n.Ref, columnRows, rowToSheetRow);
                    var first = Column.GetLetter(c[1]) + (c[0] + 1);
                    return c[0] == c[2] && c[1] == c[3] && n.Ref.Kind == 1 ? first : first + ":" + Column.GetLetter(c[3]) + (c[2] + 1);
                case 'b':
                    // Excel has AND and OR as functions, not operators.
                    if (n.Text == "AND" || n.Text == "OR")
                        return n.Text + "(" + inner(n.Args[0]) + "," + inner(n.Args[1]) + ")";
                    return inner(n.Args[0]) + n.Text + inner(n.Args[1]);
                case 'u': return "-" + inner(n.Args[0]);
                case 'p': return "(" + inner(n.Args[0]) + ")";
                case 'c': return n.Text.ToUpperInvariant() + "(" + string.Join(",", n.Args.Select(inner)) + ")";
                case ';': throw new FormulaNotApplicableException("单据公式不能有多条语句。");
                default: return Text(n, Raw);
            }
        }

        /// <summary>
        /// The rows and columns a reference covers: first row, first column, last row, last column.
        /// </summary>
        private static int[] TicketCells(Reference r, Func<int, Tuple<int, int, int>> columnRows, Func<int, int> designRowToRow)
        {
            if (r.Ids != null || r.TableName != null)
                throw new FormulaBadReferenceException("单据公式只能引用单据的单元格：" + r.Raw);
            int col = ColumnIndex(r.Names[0], r.Raw);
            if (r.Kind == 2 || r.Kind == 4)
            {
                var rows = columnRows(col);
                return new[] { rows.Item2, rows.Item1, rows.Item3, rows.Item1 };
            }
            int row = designRowToRow(r.Rows[0] - 1);
            if (r.Kind == 1)
                return new[] { row, col, row, col };
            int row2 = designRowToRow(r.Rows[1] - 1), col2 = ColumnIndex(r.Names[1], r.Raw);
            return new[] { Math.Min(row, row2), Math.Min(col, col2), Math.Max(row, row2), Math.Max(col, col2) };
        }

        private static int ColumnIndex(string letters, string raw)
        {
            int index = 0;
            foreach (char ch in letters.ToUpperInvariant())
            {
                if (ch < 'A' || ch > 'Z')
                    throw new FormulaBadReferenceException("单据公式的列须是列字母：" + raw);
                index = index * 26 + ch - 'A' + 1;
            }
            return index - 1;
        }
    }
}
