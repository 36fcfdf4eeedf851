using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.C1Command;
using Galtetro.Model;
using Galtetro.UI.Platform.TableFilter;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The row filters of a table grid: it keeps the filters of the context's table (saved in
    /// Table.FilterInfo), hides the body rows they leave out, and builds the menu items that set
    /// and cancel them. Filters work on body columns; header rows always stay.
    /// </summary>
    public class FilterManager
    {
        readonly C1FlexGridEx _grid;
        bool _isFilterOnGridColumnHeader;
        int _headerCol = -1;

        public FilterManager(C1FlexGridEx grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The table the filters choose rows of; set by TableFilterContext.
        /// </summary>
        public TableFilterContext Context { get; set; }

        public C1FlexGridFilters Filters { get; } = new C1FlexGridFilters();

        /// <summary>
        /// True while the table is locked: the filter menu items are disabled.
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Rows were shown or hidden outside the filters; it counts as filtering until the
        /// filters are executed again.
        /// </summary>
        public bool IsFilteredExternally { get; set; }

        /// <summary>
        /// The filters were applied to the rows (Execute).
        /// </summary>
        public event EventHandler Executed;

        /// <summary>
        /// True when the column menu was opened from a column header: its filter items then act
        /// on the column under the mouse at that moment.
        /// </summary>
        public bool IsFilterOnGridColumnHeader
        {
            get { return _isFilterOnGridColumnHeader; }
            set
            {
                _isFilterOnGridColumnHeader = value;
                _headerCol = value ? _grid.HitTest().Column - _grid.Cols.Fixed : -1;
            }
        }

        public bool IsFiltering
        {
            get { return Filters.Count > 0 || IsFilteredExternally; }
        }

        /// <summary>
        /// The number of body rows, header rows aside, that are shown.
        /// </summary>
        public int ResultCount
        {
            get
            {
                Table table = Context?.Table;
                if (table == null)
                    return 0;
                int count = 0;
                for (int r = 0; r < table.Rows.Count && r < _grid.BodyRowsCount; r++)
                {
                    if (table.Rows[r].Role != RowRole.Header && _grid.BodyGetRow(r).Visible)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// True when a filter is set on the grid column.
        /// </summary>
        public bool IsColumnInFilting(int col)
        {
            int bodyCol = col - _grid.Cols.Fixed;
            return Filters.filters.Any(f => f.col == bodyCol);
        }

        /// <summary>
        /// Shows the rows the filters keep and hides the others.
        /// </summary>
        public void Execute()
        {
            IsFilteredExternally = false;
            Table table = Context?.Table;
            if (table == null || table.Columns.Count == 0)
                return;
            int rows = Math.Min(table.Rows.Count, _grid.BodyRowsCount);
            var source = new List<Dictionary<int, FilterValue>>();
            for (int c = 0; c < table.Columns.Count; c++)
            {
                var values = new Dictionary<int, FilterValue>();
                for (int r = 0; r < rows; r++)
                {
                    if (table.Rows[r].Role == RowRole.Header)
                        continue;
                    Cell cell = table[r, c];
                    values[r] = FilterValue.FromObject(cell.Value, cell.GetDisplayValue());
                }
                source.Add(values);
            }
            var kept = new HashSet<int>(Filters.Apply(source));
            _grid.BeginUpdate();
            foreach (int r in source[0].Keys)
            {
                _grid.BodyGetRow(r).Visible = kept.Contains(r);
            }
            _grid.EndUpdate();
            Executed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The grid's columns were filled again: filters on columns that are gone are dropped,
        /// and the others applied to the rows as they are now.
        /// </summary>
        public void Populate()
        {
            Table table = Context?.Table;
            if (table == null)
                return;
            if (Filters.filters.RemoveAll(f => f.col >= table.Columns.Count) > 0)
                Save();
            if (Filters.Count > 0)
                Execute();
        }

        /// <summary>
        /// The grid's columns were filled again: merged ranges that reach past the last column
        /// are dropped.
        /// </summary>
        public void ResetGridColumnMergeRange()
        {
            for (int i = _grid.MergedRanges.Count - 1; i >= 0; i--)
            {
                if (_grid.MergedRanges[i].RightCol >= _grid.Cols.Count)
                    _grid.MergedRanges.RemoveAt(i);
            }
        }

        /// <summary>
        /// "筛选": a submenu that keeps the rows whose value in the column compares with the
        /// current cell's value, is empty, is not empty, or occurs more than once.
        /// </summary>
        public C1CommandLink GenLnkFilter()
        {
            var menu = new C1CommandMenu { Text = "筛选" };
            menu.CommandStateQuery += (s, e) => e.Enabled = CanFilter();
            AddValueFilter(menu, "等于当前值", v => new EqualsFilter<FilterValue>(TargetColumn, v));
            AddValueFilter(menu, "不等于当前值", v => new NotEqualsFilter<FilterValue>(TargetColumn, v));
            AddValueFilter(menu, "大于当前值", v => new GreaterThanFilter<FilterValue>(TargetColumn, v));
            AddValueFilter(menu, "大于或等于当前值", v => new GreaterThanOrEqualsFilter<FilterValue>(TargetColumn, v));
            AddValueFilter(menu, "小于当前值", v => new LessThanFilter<FilterValue>(TargetColumn, v));
            AddValueFilter(menu, "小于或等于当前值", v => new LessThanOrEqualsFilter<FilterValue>(TargetColumn, v));
            menu.CommandLinks.Add(new C1CommandLink(NewCommand("为空", CanFilter, () => AddFilter(new EmptyFilter(TargetColumn)))) { Delimiter = true });
            menu.CommandLinks.Add(new C1CommandLink(NewCommand("不为空", CanFilter, () => AddFilter(new NotEmptyFilter(TargetColumn)))));
            menu.CommandLinks.Add(new C1CommandLink(NewCommand("重复值", CanFilter, () => AddFilter(new DuplicateValueFilter(TargetColumn)))));
            return new C1CommandLink(menu);
        }

        /// <summary>
        /// "按所选值筛选": keeps the rows whose value in the column equals the current cell's.
        /// </summary>
        public C1CommandLink GenLnkSelect()
        {
            return new C1CommandLink(NewCommand("按所选值筛选", () => CurrentValue() != null,
                () => AddFilter(new EqualsFilter<FilterValue>(TargetColumn, CurrentValue()))));
        }

        /// <summary>
        /// "取消本列筛选": drops the filters of the column.
        /// </summary>
        public C1CommandLink GenLnkCancelCurrentColumn()
        {
            return new C1CommandLink(NewCommand("取消本列筛选",
                () => !IsLocked && IsColumnInFilting(TargetColumn + _grid.Cols.Fixed),
                () =>
                {
                    int col = TargetColumn;
                    Filters.filters.RemoveAll(f => f.col == col);
                    Save();
                }));
        }

        /// <summary>
        /// "取消全部筛选": drops every filter and shows every row.
        /// </summary>
        public C1CommandLink GenLnkCancelAll()
        {
            return new C1CommandLink(NewCommand("取消全部筛选", () => !IsLocked && IsFiltering,
                () =>
                {
                    Filters.Clear();
                    Save();
                }));
        }

        int TargetColumn
        {
            get { return _isFilterOnGridColumnHeader && _headerCol >= 0 ? _headerCol : _grid.BodyCol; }
        }

        bool CanFilter()
        {
            Table table = Context?.Table;
            return !IsLocked && table != null && TargetColumn >= 0 && TargetColumn < table.Columns.Count;
        }

        /// <summary>
        /// The value of the current row in the target column, or null when there is none.
        /// </summary>
        FilterValue CurrentValue()
        {
            Table table = Context?.Table;
            int row = _grid.BodyRow;
            if (!CanFilter() || row < 0 || row >= table.Rows.Count)
                return null;
            Cell cell = table[row, TargetColumn];
            return FilterValue.FromObject(cell.Value, cell.GetDisplayValue());
        }

        void AddValueFilter(C1CommandMenu menu, string text, Func<FilterValue, FilterBase> create)
        {
            menu.CommandLinks.Add(new C1CommandLink(NewCommand(text, () => CurrentValue() != null,
                () => AddFilter(create(CurrentValue())))));
        }

        static C1Command NewCommand(string text, Func<bool> enabled, Action click)
        {
            var cmd = new C1Command { Text = text };
            cmd.CommandStateQuery += (s, e) => e.Enabled = enabled();
            cmd.Click += (s, e) => click();
            return cmd;
        }

        /// <summary>
        /// The filter narrows the rows kept so far.
        /// </summary>
        void AddFilter(FilterBase filter)
        {
            if (Filters.Count == 0)
                Filters.First(filter);
            else
                Filters.And(filter);
            Save();
        }

        /// <summary>
        /// Keeps the filters with the table and applies them.
        /// </summary>
        void Save()
        {
            Table table = Context?.Table;
            if (table == null)
                return;
            table.FilterInfo = Filters.Count > 0 ? Filters.Serialize() : null;
            Execute();
            _grid.Invalidate();
        }
    }
}
