using System;
using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ticket filled in for one record: the table's title, the design grid with its data row
    /// repeated once for each of the record's rows, and the table's foot. The record's rows are
    /// its own row, and for an OperationRecord or 混合表 every row with the same values in the
    /// key fields (IsMixRangeTicketKey). Rows of the grid here are "VM rows"; the design's rows
    /// before the data row keep their index, those after it move down by the added rows.
    /// </summary>
    public class TicketInputTableVM
    {
        private readonly TicketTable _ticket;
        private readonly List<int> _dataRows;
        private readonly TicketInputCellVM[,] _cells;

        public TicketInputTableVM(TicketTable ticket, TicketRecord record)
        {
            _ticket = ticket;
            Table = ticket.Table;
            _dataRows = new List<int>();
            if (record != null)
            {
                var keys = ticket.Kind == TicketKind.Input ? new List<Column>()
                    : ticket.Cells.Where(c => c.IsMixRangeTicketKey && c.HasField()).Select(c => Table.Columns.GetById(c.Field)).Where(c => c != null).ToList();
                _dataRows.AddRange(keys.Count == 0 ? new[] { record.Row.Index }
                    : Enumerable.Range(0, Table.Rows.Count).Where(r => keys.All(k => Equals(Table[r, k.Index].Value, Table[record.Row.Index, k.Index].Value))));
            }

            var titleRows = new List<TableFootRow>();
            var titleCell = Table.Title.TitleCell;
            if (!string.IsNullOrEmpty(titleCell.Value?.ToString()) || !string.IsNullOrEmpty(titleCell.Formula))
                titleRows.Add(new TableFootRow { Cells = { titleCell } });
            titleRows.AddRange(Table.Title.Rows);
            int titleColumns = Math.Max(1, titleRows.Select(r => r.Cells.Count).DefaultIfEmpty(1).Max());
            var titleMerges = new List<TicketMerge>();
            if (titleRows.Count > 0 && titleRows[0].Cells.Count == 1 && titleColumns > 1)
                titleMerges.Add(new TicketMerge { TopRow = 0, LeftColumn = 0, BottomRow = 0, RightColumn = titleColumns - 1 });
            Title = new TicketInputTitleFooterVM(titleRows, Enumerable.Range(0, titleColumns).Select(i => new TableFootColumn()).ToList(), titleMerges);
            Footer = new TicketInputTitleFooterVM(Table.Foot.Rows, Table.Foot.Columns, Table.Foot.Merges);

            _cells = new TicketInputCellVM[GetRowsCount(), GetColumnsCount()];
            for (int i = 0; i < _cells.GetLength(0); i++)
            {
                for (int k = 0; k < _cells.GetLength(1); k++)
                {
                    var design = ticket.GetCell(DesignRow(i), k) ?? new TicketCell();
                    var cell = _cells[i, k] = new TicketInputCellVM(design);
                    if (design.HasField())
                    {
                        cell.IsField = true;
                        cell.Column = Table.Columns.GetById(design.Field);
                        int row = GetTableRow(i);
                        if (cell.Column != null && row >= 0)
                        {
                            var tableCell = Table[row, cell.Column.Index];
                            cell.Value = tableCell.Value;
                            cell.IsExistManualInputValue = tableCell.IsExistManualInputValue;
                        }
                        else
                        {
                            cell.Value = null;
                        }
                    }
                }
            }
        }

        public Table Table { get; private set; }

        public TicketInputTitleFooterVM Title { get; private set; }

        public TicketInputTitleFooterVM Footer { get; private set; }

        /// <summary>
        /// Whether a column formula of the table fills the table's rows (Distinct), so the rows
        /// follow the formula.
        /// </summary>
        public bool IsHasFillingFormula
        {
            get { return Table.Columns.Any(c => c.IsExistFillFormula); }
        }

        /// <summary>
        /// The number of the record's rows the data row is repeated for (at least one).
        /// </summary>
        public int DataRowsCount
        {
            get { return Math.Max(1, _dataRows.Count); }
        }

        /// <summary>
        /// The merged ranges of the design in VM rows; a merge within the data row is repeated
        /// in every data row.
        /// </summary>
        public IEnumerable<TicketMerge> Merges
        {
            get
            {
                foreach (var m in _ticket.Merges)
                {
                    if (HasDataRow && m.TopRow == _ticket.DataRowStart && m.BottomRow == _ticket.DataRowStart)
                    {
                        for (int i = 0; i < DataRowsCount; i++)
                            yield return new TicketMerge { TopRow = m.TopRow + i, LeftColumn = m.LeftColumn, BottomRow = m.TopRow + i, RightColumn = m.RightColumn };
                    }
                    else
                    {
                        int bottom = HasDataRow && m.BottomRow >= _ticket.DataRowStart ? m.BottomRow + DataRowsCount - 1 : m.BottomRow;
                        yield return new TicketMerge { TopRow = ConvertTicketDesignRowIndexToVMRowIndex(m.TopRow), LeftColumn = m.LeftColumn, BottomRow = bottom, RightColumn = m.RightColumn };
                    }
                }
            }
        }

        private bool HasDataRow
        {
            get { return _ticket.DataRowStart >= 0 && _ticket.DataRowStart < _ticket.RowHeights.Count; }
        }

        private bool IsDataRow(int vmRow)
        {
            return HasDataRow && vmRow >= _ticket.DataRowStart && vmRow < _ticket.DataRowStart + _dataRows.Count;
        }

        private int DesignRow(int vmRow)
        {
            if (!HasDataRow || vmRow <= _ticket.DataRowStart)
                return vmRow;
            return vmRow < _ticket.DataRowStart + DataRowsCount ? _ticket.DataRowStart : vmRow - DataRowsCount + 1;
        }

        /// <summary>
        /// The table row a field of the VM row shows: its data row's, or the record's first row
        /// outside the data rows; -1 for no record.
        /// </summary>
        public int GetTableRow(int vmRow)
        {
            return IsDataRow(vmRow) ? _dataRows[vmRow - _ticket.DataRowStart] : _dataRows.DefaultIfEmpty(-1).First();
        }

        public int GetRowsCount()
        {
            return _ticket.RowHeights.Count + (HasDataRow ? DataRowsCount - 1 : 0);
        }

        public int GetColumnsCount()
        {
            return _ticket.Columns.Count;
        }

        public int GetRowHeight(int row)
        {
            return _ticket.RowHeights[DesignRow(row)];
        }

        /// <summary>
        /// The column with the table column its data row's field shows.
        /// </summary>
        public TicketInputColumnVM GetColumn(int col)
        {
            var cell = _ticket.GetCell(_ticket.DataRowStart, col);
            return new TicketInputColumnVM { TableColumn = cell != null && cell.HasField() ? Table.Columns.GetById(cell.Field) : null };
        }

        public TicketInputCellVM GetCellVM(int row, int col)
        {
            return _cells[row, col];
        }

        public TicketBorder GetCellTopBorder(TicketInputCellVM cell, int row, int col)
        {
            return cell.GetTop(!IsDataRow(row) || row == _ticket.DataRowStart);
        }

        public TicketBorder GetCellBottomBorder(TicketInputCellVM cell, int row, int col)
        {
            return cell.GetBottom(!IsDataRow(row) || row == _ticket.DataRowStart + DataRowsCount - 1);
        }

        public int ConvertTicketDesignRowIndexToVMRowIndex(int designRow)
        {
            return HasDataRow && designRow > _ticket.DataRowStart ? designRow + DataRowsCount - 1 : designRow;
        }

        /// <summary>
        /// The VM row of a fixed row of a 混合表 (a design row outside the detail range).
        /// </summary>
        public int ConvertFixedRowIndexToVMRowIndex_MixTicket(int fixedRow)
        {
            return ConvertTicketDesignRowIndexToVMRowIndex(fixedRow);
        }

        /// <summary>
        /// The detail range of a 混合表's column: the column, its first and last VM rows.
        /// </summary>
        public Tuple<int, int, int> GetMixTicketTicketColumnSetting(int col)
        {
            return Tuple.Create(col, _ticket.DataRowStart, _ticket.DataRowStart + DataRowsCount - 1);
        }

        /// <summary>
        /// Works out the ticket's own formulas on the values shown, top to bottom; a cell whose
        /// formula fails is left empty, and with showErrors the user is told which.
        /// </summary>
        public void CalculateTicket(bool showErrors)
        {
            var errors = new List<string>();
            for (int i = 0; i < _cells.GetLength(0); i++)
            {
                for (int k = 0; k < _cells.GetLength(1); k++)
                {
                    var cell = _cells[i, k];
                    if (!cell.IsFormulaFromTicket || cell.IsExistManualInputValue)
                        continue;
                    try
                    {
                        cell.Value = new FormulaEvaluator(cell.Formula).EvaluateTicket((r, c) => _cells[r, c].Value, _ticket.DataRowStart, DataRowsCount, ConvertTicketDesignRowIndexToVMRowIndex);
                    }
                    catch (Exception ex) when (ex is FormulaException || ex is IndexOutOfRangeException)
                    {
                        cell.Value = null;
                        errors.Add("第" + (i + 1) + "行第" + (k + 1) + "列：" + ex.Message);
                    }
                }
            }
            if (showErrors && errors.Count > 0)
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Warning, "以下单据公式无法计算：\r\n" + string.Join("\r\n", errors));
        }
    }
}
