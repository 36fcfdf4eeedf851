using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// The model of one sheet: rows and columns of cells, merges, interned styles, title, foot,
    /// sort rule, page setup, attachments and the undo history. A table lives in a SQLite file of
    /// its own in its project's folder (TableDAL); LoadAndReturn reads it, Save writes the parts
    /// the dirty flags mark.
    /// </summary>
    public partial class Table
    {
        private readonly List<CellMerge> _merges = new List<CellMerge>();

        public Table(Project project, TreeTableNode treeNode, Id64 id)
        {
            Project = project;
            TreeNode = treeNode;
            Id = id;
            CellStyles = new CellStyleCollection(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Title = new TableTitle();
            Foot = new TableFoot(this);
            SortRule = new TableSortRule(this);
            PageSetup = new TablePageSetup();
            CellPropManager = new CellPropManager(this);
            CommandsManager = new CommandsManager(this);
            Ticket = new TicketTable(this);
            Title.Table = this;
        }

        public Id64 Id { get; }

        public Project Project { get; }

        public TreeTableNode TreeNode { get; }

        public RowCollection Rows { get; }

        public ColumnCollection Columns { get; }

        public Cell this[int row, int col]
        {
            get { return Rows[row].Cells[col]; }
        }

        public IEnumerable<Cell> Cells
        {
            get { return Rows.SelectMany(r => r.Cells); }
        }

        public CellStyleCollection CellStyles { get; }

        public CellStyle DefaultStyle { get; private set; }

        public TableBorderStyle BorderStyle { get; private set; } = new TableBorderStyle();

        public int FrozenCols { get; private set; }

        public TableTitle Title { get; }

        public TableFoot Foot { get; }

        public TableSortRule SortRule { get; }

        public TablePageSetup PageSetup { get; }

        /// <summary>
        /// The saved column filters, as text; the grid's filter manager reads and writes it.
        /// </summary>
        public string FilterInfo
        {
            get { return _filterInfo; }
            set { _filterInfo = value; TagSettingsDirty(); }
        }
        private string _filterInfo;

        public CellPropManager CellPropManager { get; }

        public CommandsManager CommandsManager { get; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// The table's checks, edited in the validation panel.
        /// </summary>
        public List<ValidationRule> ValidationRules { get; } = new List<ValidationRule>();

        public void UpdateLocked(bool locked)
        {
            IsLocked = locked;
            TagSettingsDirty();
        }

        /// <summary>
        /// Whether the column captions are the fixed names or custom ones.
        /// </summary>
        public TableHeaderMode HeaderMode { get; private set; }

        public void UpdateHeaderMode(TableHeaderMode mode)
        {
            HeaderMode = mode;
            TagSettingsDirty();
        }

        /// <summary>
        /// Writes pasted values into their cells as one undo step, reporting the progress.
        /// </summary>
        public static Task BatchPopulateValue(List<Tuple<Cell, object>> values, ProgressRuntimeData progress)
        {
            foreach (var table in values.Select(v => v.Item1.Table).Distinct())
                table.BeginBatchUpdateValue();
            try
            {
                for (int i = 0; i < values.Count; i++)
                {
                    values[i].Item1.UpdateValue(values[i].Item2);
                    progress?.UpdateProgress(i + 1, values.Count);
                }
            }
            finally
            {
                foreach (var table in values.Select(v => v.Item1.Table).Distinct())
                    table.EndBatchUpdateValue();
            }
            return Task.CompletedTask;
        }

        public bool RowOwnerLoad { get; set; }

        public bool RowOwnerExclusive { get; set; }

        /// <summary>
        /// Whom row owners share their rows with while RowOwnerExclusive holds.
        /// </summary>
        public RowOwnerShare RowOwnerLoadShare { get; private set; } = new RowOwnerShare();

        public ConsolidateSettings ConsolidateSettings { get; private set; } = new ConsolidateSettings();

        public TicketTable Ticket { get; }

        /// <summary>
        /// The body rows that are header rows (role Header).
        /// </summary>
        public HashSet<Row> HeaderRowCache
        {
            get { return new HashSet<Row>(Rows.Where(r => r.Role == RowRole.Header)); }
        }

        public IEnumerable<CellMerge> MergedCells
        {
            get { return _merges; }
        }

        /// <summary>
        /// A new table has every part dirty; a table read from its file (or about to be) none.
        /// </summary>
        public TableDirty Dirty { get; internal set; } = TableDirty.All;

        /// <summary>
        /// The table's file: the table id in its project's folder.
        /// </summary>
        public string FileName
        {
            get { return Path.Combine(Project.Folder, Id + ".db"); }
        }

        /// <summary>
        /// Whether the table's file is on this machine.
        /// </summary>
        public bool LocalExists
        {
            get { return File.Exists(FileName); }
        }

        /// <summary>
        /// Whether the last load found the file unreadable or without the table's record.
        /// </summary>
        public bool IsCorrupted { get; private set; }

        public bool IsLoaded { get; internal set; }

        public string GetCanonicalName()
        {
            return TreeNode == null ? Id.ToString() : (TreeNode.Number + " " + TreeNode.Name).Trim();
        }

        public bool HasSchemaPermission()
        {
            return TreeNode == null || TreeNode.HasSchemaPermission();
        }

        /// <summary>
        /// Whether the current user manages the project: its creator, or a member whose role is
        /// manager, project owner or Written.
        /// </summary>
        public bool IsManager()
        {
            if (Project.Creator != null && Project.Creator.Id == User.Current.Id)
                return true;
            var member = Project.Users.Where(kv => kv.Key.Id == User.Current.Id).ToList();
            return member.Count > 0 && member[0].Value != UserRole.Assistant && member[0].Value != UserRole.Reviewer;
        }

        public bool ContainsRow(Row row)
        {
            return row != null && row.Table == this && row.Index < Rows.Count && Rows[row.Index] == row;
        }

        public Cell GetCellById(Id64 id)
        {
            return Cells.FirstOrDefault(c => c.Id == id);
        }

        public IEnumerable<Cell> EnumerateCellRange(int top, int left, int bottom, int right)
        {
            for (int r = top; r <= bottom; r++)
                for (int c = left; c <= right; c++)
                    yield return this[r, c];
        }

        public void UpdateDefaultStyle(CellStyle style)
        {
            DefaultStyle = CellStyles.Contains(style) ? style : CellStyles.MutateAndGet(style, null);
            TagSettingsDirty();
        }

        public void UpdateBorderStyle(TableBorderStyle style)
        {
            BorderStyle = style;
            TagSettingsDirty();
        }

        public void UpdateFrozenCols(int count)
        {
            FrozenCols = count;
            TagSettingsDirty();
        }

        #region Column header

        private List<int> _headerHeights = new List<int>();

        /// <summary>
        /// The heights of the column header's caption rows, top down; a row past the end has
        /// none stored.
        /// </summary>
        public IEnumerable<int> HeaderHeights
        {
            get { return _headerHeights; }
            set { _headerHeights = new List<int>(value); TagSettingsDirty(); }
        }

        /// <summary>
        /// The number of caption rows: a caption split by '_' takes one row a part, and the
        /// header has as many rows as the longest caption has parts.
        /// </summary>
        public int GetNumCaptionRows()
        {
            return Columns.Select(c => c.CaptionDisplay.Split('_').Length).DefaultIfEmpty(1).Max();
        }

        /// <summary>
        /// The stored height of a caption row; ArgumentOutOfRangeException when it has none.
        /// </summary>
        public int GetHeaderHeight(int row)
        {
            return _headerHeights[row];
        }

        /// <summary>
        /// The height of the first count caption rows together; a row without a stored height
        /// counts the rows' default height.
        /// </summary>
        public int SumHeaderHeight(int count)
        {
            return Enumerable.Range(0, count).Sum(i => i < _headerHeights.Count ? _headerHeights[i] : Rows.DefaultHeight);
        }

        /// <summary>
        /// Stores a caption row's height; rows above it without one get the default height.
        /// </summary>
        public void UpdateHeaderRowHeight(int row, int height)
        {
            while (_headerHeights.Count <= row)
                _headerHeights.Add(Rows.DefaultHeight);
            _headerHeights[row] = height;
            TagSettingsDirty();
        }

        /// <summary>
        /// The merged ranges of the column header. Neighbouring columns whose captions start with
        /// the same parts share those parts' cells; a caption shorter than the header stretches
        /// its last part down to the bottom row. With includeBody, the body's merges follow,
        /// moved down by the caption rows.
        /// </summary>
        public List<CaptionMerge> GetMergeInfo(bool includeBody)
        {
            int rows = GetNumCaptionRows();
            var parts = Columns.Select(c => c.CaptionDisplay.Split('_')).ToList();
            var merges = new List<CaptionMerge>();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < parts.Count;)
                {
                    int end = c;
                    if (parts[c].Length > r)
                    {
                        string key = string.Join("_", parts[c].Take(r + 1));
                        bool last = parts[c].Length == r + 1;
                        while (end + 1 < parts.Count && parts[end + 1].Length > r && (parts[end + 1].Length == r + 1) == last
                            && string.Join("_", parts[end + 1].Take(r + 1)) == key)
                            end++;
                        int bottom = last ? rows - 1 : r;
                        if (end > c || bottom > r)
                            merges.Add(new CaptionMerge { r1 = r, c1 = c, r2 = bottom, c2 = end });
                    }
                    c = end + 1;
                }
            }
            if (includeBody)
                merges.AddRange(_merges.Select(m => new CaptionMerge { r1 = m.Top + rows, c1 = m.Left, r2 = m.Bottom + rows, c2 = m.Right }));
            return merges;
        }

        #endregion

        #region Batch update

        private int _batchDepth;
        private Dictionary<Cell, Tuple<Cell, object, bool>> _batchBefore;

        /// <summary>
        /// Starts a batch: the values set until the matching EndBatchUpdateValue are undone and
        /// redone as one step. Batches may nest; the outermost one counts.
        /// </summary>
        public void BeginBatchUpdateValue()
        {
            if (_batchDepth++ == 0)
                _batchBefore = new Dictionary<Cell, Tuple<Cell, object, bool>>();
        }

        public void EndBatchUpdateValue()
        {
            if (_batchDepth == 0 || --_batchDepth > 0)
                return;
            var before = _batchBefore.Values.ToList();
            _batchBefore = null;
            if (before.Count > 0)
                CommandsManager.Record(new BatchValuesCommand(before));
        }

        /// <summary>
        /// Within a batch, keeps a cell's value and manual-input flag from before its first change.
        /// </summary>
        internal void RecordBatchValue(Cell cell)
        {
            if (_batchBefore != null && !_batchBefore.ContainsKey(cell))
                _batchBefore[cell] = Tuple.Create(cell, cell.Value, cell.IsExistManualInputValue);
        }

        #endregion

        #region Paste

        /// <summary>
        /// Loads the table in the background (a paste's source table), then hands back the
        /// content read for the paste.
        /// </summary>
        public Task<string> BeginLoadAsync(string content)
        {
            return Task.Run(() => { LoadAndReturn(); return content; });
        }

        /// <summary>
        /// The values pasted text puts in the table from (row, col) on: lines are rows, tabs part
        /// the cells, a cell in quotes is unquoted. Cells past the table's last row or column, and
        /// cells that cannot be edited (or, with onlyFormulaArea, do not take typed values over
        /// their formula) are left out. Text copied inside the program (fromOutside false) reads
        /// the same way, as the clipboard holds only text. A value is converted to its cell's data
        /// type as a typed one is (text that does not convert stays text). The text comes back
        /// with its line ends as "\n"; Item1 is null when nothing is to be written.
        /// </summary>
        public static Tuple<string, List<Tuple<Cell, object>>> PrepareForPaste_Rich(ref string text, bool fromOutside, Table table, int row, int col, bool onlyFormulaArea)
        {
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            var lines = text.TrimEnd('\n').Split('\n');
            var values = new List<Tuple<Cell, object>>();
            for (int i = 0; i < lines.Length && row + i < table.Rows.Count; i++)
            {
                var parts = lines[i].Split('\t');
                for (int j = 0; j < parts.Length && col + j < table.Columns.Count; j++)
                {
                    var cell = table[row + i, col + j];
                    if (!cell.IsEditable || (onlyFormulaArea && !cell.IsAllowManualInputOnFormula))
                        continue;
                    var v = parts[j];
                    if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"')
                        v = v.Substring(1, v.Length - 2).Replace("\"\"", "\"");
                    values.Add(Tuple.Create(cell, Cell.ChangeDataTypeImpl(v, cell.DisplayDataType)));
                }
            }
            return Tuple.Create(values.Count > 0 ? text : null, values);
        }

        #endregion

        #region Merges

        /// <summary>
        /// Whether two ranges overlap.
        /// </summary>
        public bool AreMergesConflict(int top1, int left1, int bottom1, int right1, int top2, int left2, int bottom2, int right2)
        {
            return top1 <= bottom2 && bottom1 >= top2 && left1 <= right2 && right1 >= left2;
        }

        /// <summary>
        /// Whether merging the range would drop a value: a cell other than the top-left one holds
        /// something.
        /// </summary>
        public bool WillMergeEraseValue(int top, int left, int bottom, int right)
        {
            return EnumerateCellRange(top, left, bottom, right).Skip(1)
                .Any(c => !string.IsNullOrEmpty(Cell.GetDisplayValueImpl(c.Value, null, false)));
        }

        /// <summary>
        /// Merges the range: merges inside it are absorbed, the values of the cells other than
        /// the top-left one are cleared. A range that partly overlaps another merge is refused.
        /// </summary>
        public void MergeCells(int top, int left, int bottom, int right)
        {
            if (top == bottom && left == right)
                return;
            if (_merges.Any(m => m.Intersects(top, left, bottom, right) && !(m.Top >= top && m.Bottom <= bottom && m.Left >= left && m.Right <= right)))
                throw new TableModelException("合并区域与已有的合并单元格部分重叠");
            _merges.RemoveAll(m => m.Intersects(top, left, bottom, right));
            foreach (var cell in EnumerateCellRange(top, left, bottom, right).Skip(1))
                cell.Value = null;
            _merges.Add(new CellMerge(this[top, left], this[bottom, right]));
            TagStructureDirty();
            TagValuesDirty();
        }

        public void UnmergeCells(int row, int col)
        {
            RemoveMerges(m => m.Contains(row, col));
        }

        internal void RemoveMerges(Predicate<CellMerge> match)
        {
            if (_merges.RemoveAll(match) > 0)
                TagStructureDirty();
        }

        /// <summary>
        /// Before rows (or columns) from position go: a merge loses the removed ones and keeps
        /// the rest; one left with a single cell or none is dropped.
        /// </summary>
        internal void AdjustMergesForRemove(bool rows, int position, int count)
        {
            int last = position + count - 1;
            foreach (var m in _merges.ToList())
            {
                int low = rows ? m.Top : m.Left, high = rows ? m.Bottom : m.Right;
                if (high < position || low > last)
                    continue;
                int newLow = low < position ? low : last + 1;
                int newHigh = high > last ? high : position - 1;
                if (newLow <= newHigh)
                {
                    var topLeft = rows ? this[newLow, m.Left] : this[m.Top, newLow];
                    var bottomRight = rows ? this[newHigh, m.Right] : this[m.Bottom, newHigh];
                    m.TopLeft = topLeft;
                    m.BottomRight = bottomRight;
                }
                if (newLow > newHigh || (m.Top == m.Bottom && m.Left == m.Right))
                    _merges.Remove(m);
            }
        }

        /// <summary>
        /// Before rows (or columns) move: merges the move would tear apart (partly inside the
        /// moved block, or with the destination inside them) are undone.
        /// </summary>
        internal void DropMergesBrokenByMove(bool rows, int position, int count, int destination)
        {
            int last = position + count - 1;
            _merges.RemoveAll(m =>
            {
                int low = rows ? m.Top : m.Left, high = rows ? m.Bottom : m.Right;
                bool inside = low >= position && high <= last;
                bool outside = high < position || low > last;
                return (!inside && !outside) || (outside && low < destination && destination <= high);
            });
        }

        #endregion

        internal void Renumber()
        {
            for (int i = 0; i < Rows.Count; i++)
                Rows[i].Index = i;
            for (int i = 0; i < Columns.Count; i++)
                Columns[i].Index = i;
        }

        #region Dirty flags

        public void TagFootDirty() { Dirty |= TableDirty.Foot; }
        public void TagTitleDirty() { Dirty |= TableDirty.Title; }
        public void TagSortRuleDirty() { Dirty |= TableDirty.SortRule; }
        public void TagPageSetupDirty() { Dirty |= TableDirty.PageSetup; }
        public void TagSettingsDirty() { Dirty |= TableDirty.Settings; }
        public void TagStructureDirty() { Dirty |= TableDirty.Structure; }
        internal void TagValuesDirty() { Dirty |= TableDirty.Values; }
        internal void TagAttachmentsDirty() { Dirty |= TableDirty.Attachments; }

        #endregion

        #region Storage

        /// <summary>
        /// Reads the table from its file, once (again with reload). A missing file leaves the
        /// table empty and unloaded (LocalExists false); an unreadable one sets IsCorrupted.
        /// </summary>
        public Table LoadAndReturn(bool reload = false)
        {
            if (IsLoaded && !reload)
                return this;
            IsCorrupted = false;
            if (!LocalExists)
                return this;
            try
            {
                var dal = new TableDAL(FileName);
                var record = dal.GetTable();
                if (record == null)
                {
                    IsCorrupted = true;
                    return this;
                }
                Load(dal, record);
                IsLoaded = true;
                Dirty = TableDirty.None;
            }
            catch (Exception ex) when (ex is DbException || ex is JsonException || ex is FormatException || ex is InvalidOperationException || ex is ArgumentException || ex is KeyNotFoundException)
            {
                IsCorrupted = true;
            }
            return this;
        }

        private void Load(TableDAL dal, TableRecord record)
        {
            CellStyles.Clear();
            foreach (var s in dal.GetStyles())
            {
                var style = CellStyle.Deserialize(s.Setting);
                style.Id = s.Id;
                CellStyles.Load(style);
            }
            DefaultStyle = CellStyles.GetById(record.DefaultStyleId);
            BorderStyle = JsonConvert.DeserializeObject<TableBorderStyle>(record.BorderStyle ?? "{}");
            FrozenCols = record.FrozenCols;
            Title.Deserialize(record.Title);
            Foot.Deserialize(record.Foot);
            SortRule.Deserialize(record.SortRule);
            PageSetup.Deserialize(record.PageSetup);
            _filterInfo = record.FilterInfo;
            RowOwnerLoad = record.RowOwnerLoad;
            RowOwnerExclusive = record.RowOwnerExclusive;
            IsLocked = record.IsLocked;
            _headerHeights = string.IsNullOrEmpty(record.HeaderHeights) ? new List<int>() : record.HeaderHeights.Split(',').Select(h => int.Parse(h, CultureInfo.InvariantCulture)).ToList();
            ConsolidateSettings = ConsolidateSettings.Deserialize(record.ConsolidateSettings);
            RowOwnerLoadShare = RowOwnerShare.Deserialize(record.RowOwnerLoadShare);
            ControlFormula = record.ControlFormula;
            HeaderMode = (TableHeaderMode)record.HeaderMode;
            ValidationRules.Clear();
            if (!string.IsNullOrEmpty(record.Checks))
                ValidationRules.AddRange(JsonConvert.DeserializeObject<List<ValidationRule>>(record.Checks));
            Ticket.Deserialize(record.Ticket);

            Columns.Items.Clear();
            foreach (var c in dal.GetColumns())
            {
                var column = new Column(this, c.Id) { IsLocked = c.IsLocked };
                column.Caption = c.Caption;
                column.Formula = c.Formula;
                column.CaptionFormula = c.CaptionFormula;
                column.Width = c.Width;
                column.Visible = c.Visible;
                column.Style = CellStyles.GetById(c.StyleId);
                column.CaptionStyle = CellStyles.GetById(c.CaptionStyleId);
                column.Permissions.Deserialize(c.Permissions);
                column.SubtotalAttributes = (ColumnSubtotal)c.Subtotal;
                column.DeserializeConsolidateAttributes(c.Consolidate);
                Columns.Items.Add(column);
            }
            Rows.Items.Clear();
            var rowsById = new Dictionary<Id64, Row>();
            foreach (var r in dal.GetRows())
            {
                var row = new Row(this, r.Id) { Role = (RowRole)r.Role, Height = r.Height, Creator = r.Creator, IsLocked = r.IsLocked };
                row.Permissions.Deserialize(r.Permissions);
                foreach (var column in Columns)
                    row.Cells.Add(new Cell(row, column, IdGenerator.Next()));
                Rows.Items.Add(row);
                rowsById[r.Id] = row;
            }
            Renumber();
            var columnIndexById = Columns.ToDictionary(c => c.Id, c => c.Index);
            var cellsById = new Dictionary<Id64, Cell>();
            foreach (var c in dal.GetCells())
            {
                var cell = rowsById[c.RowId].Cells[columnIndexById[c.ColumnId]];
                cell.Id = c.Id;
                cell.Value = ParseValue(c.Value, c.ValueType);
                cell.Formula = c.Formula;
                cell.Style = CellStyles.GetById(c.StyleId);
                cell.IsExistManualInputValue = c.IsExistManualInputValue;
                cell.HeaderFormula = c.HeaderFormula;
                cell.CollectSource = c.CollectSource;
                cell.IsLocked = c.IsLocked;
                cellsById[c.Id] = cell;
            }
            _merges.Clear();
            foreach (var m in dal.GetMerges())
            {
                var topLeft = rowsById[m.TopRowId].Cells[columnIndexById[m.LeftColumnId]];
                var bottomRight = rowsById[m.BottomRowId].Cells[columnIndexById[m.RightColumnId]];
                _merges.Add(new CellMerge(topLeft, bottomRight));
            }
            CellPropManager.DicCellAttachments.Clear();
            foreach (var a in dal.GetAttachments())
            {
                CellAttachments attachments;
                var cell = cellsById[a.CellId];
                if (!CellPropManager.DicCellAttachments.TryGetValue(cell, out attachments))
                    CellPropManager.DicCellAttachments[cell] = attachments = new CellAttachments();
                attachments.Attachments.Add(new CellAttachment { FileId = Guid.Parse(a.FileId), Name = a.Name });
            }
            CommandsManager.Clear();
        }

        /// <summary>
        /// Writes the parts the dirty flags mark to the table's file, then clears the flags.
        /// Structure changes rewrite the cells too, since cells belong to rows and columns.
        /// </summary>
        public void Save()
        {
            // An expired ticket is written with the table's settings.
            if (Ticket.IsCacheExpired)
                TagSettingsDirty();
            if (Dirty == TableDirty.None)
                return;
            Directory.CreateDirectory(Project.Folder);
            var dal = new TableDAL(FileName);
            if ((Dirty & (TableDirty.Settings | TableDirty.Title | TableDirty.Foot | TableDirty.SortRule | TableDirty.PageSetup)) != 0)
            {
                dal.SaveTable(new TableRecord
                {
                    Id = Id,
                    FrozenCols = FrozenCols,
                    DefaultStyleId = DefaultStyle?.Id ?? 0,
                    BorderStyle = JsonConvert.SerializeObject(BorderStyle),
                    Title = Title.Serialize(),
                    Foot = Foot.Serialize(),
                    SortRule = SortRule.Serialize(),
                    PageSetup = PageSetup.Serialize(),
                    FilterInfo = FilterInfo,
                    RowOwnerLoad = RowOwnerLoad,
                    RowOwnerExclusive = RowOwnerExclusive,
                    IsLocked = IsLocked,
                    HeaderHeights = string.Join(",", _headerHeights.Select(h => h.ToString(CultureInfo.InvariantCulture))),
                    ConsolidateSettings = ConsolidateSettings.Serialize(),
                    RowOwnerLoadShare = RowOwnerLoadShare.Serialize(),
                    ControlFormula = ControlFormula,
                    HeaderMode = (int)HeaderMode,
                    Checks = JsonConvert.SerializeObject(ValidationRules),
                    Ticket = Ticket.Serialize()
                });
                Ticket.IsCacheExpired = false;
            }
            if ((Dirty & TableDirty.Structure) != 0)
            {
                dal.SaveStyles(CellStyles.Select(s => new CellStyleRecord { Id = s.Id, Setting = s.Serialize() }));
                dal.SaveColumns(Columns.Select(c => new TableColumnRecord
                {
                    Id = c.Id, Idx = c.Index, Caption = c.Caption, Formula = c.Formula, Width = c.Width, Visible = c.Visible,
                    IsLocked = c.IsLocked, StyleId = c.Style?.Id ?? 0, CaptionStyleId = c.CaptionStyle?.Id ?? 0, Permissions = c.Permissions.Serialize(),
                    Subtotal = (int)c.SubtotalAttributes, Consolidate = c.SerializeConsolidateAttributes(), CaptionFormula = c.CaptionFormula
                }));
                dal.SaveRows(Rows.Select(r => new TableRowRecord
                {
                    Id = r.Id, Idx = r.Index, Role = (int)r.Role, Height = r.Height, Creator = r.Creator, IsLocked = r.IsLocked, Permissions = r.Permissions.Serialize()
                }));
                dal.SaveMerges(_merges.Select(m => new CellMergeRecord
                {
                    TopRowId = m.TopLeft.Row.Id, LeftColumnId = m.TopLeft.Column.Id, BottomRowId = m.BottomRight.Row.Id, RightColumnId = m.BottomRight.Column.Id
                }));
            }
            if ((Dirty & (TableDirty.Structure | TableDirty.Values)) != 0)
            {
                dal.SaveCells(Cells.Select(c =>
                {
                    string type;
                    var text = FormatValue(c.Value, out type);
                    return new TableCellRecord
                    {
                        Id = c.Id, RowId = c.Row.Id, ColumnId = c.Column.Id, Value = text, ValueType = type, Formula = c.Formula,
                        StyleId = c.Style?.Id ?? 0, IsExistManualInputValue = c.IsExistManualInputValue,
                        HeaderFormula = c.HeaderFormula, CollectSource = c.CollectSource, IsLocked = c.IsLocked
                    };
                }));
            }
            if ((Dirty & (TableDirty.Structure | TableDirty.Attachments)) != 0)
            {
                dal.SaveAttachments(CellPropManager.DicCellAttachments.SelectMany(kv => kv.Value.Attachments.Select((a, i) =>
                    new CellAttachmentRecord { CellId = kv.Key.Id, Idx = i, FileId = a.FileId.ToString(), Name = a.Name })));
            }
            Dirty = TableDirty.None;
        }

        /// <summary>
        /// A value as invariant text and a type tag: s text, n number, b check, d date, ym
        /// year-month, t time.
        /// </summary>
        private static string FormatValue(object value, out string type)
        {
            type = "s";
            if (value == null)
                return null;
            if (value is double) { type = "n"; return ((double)value).ToString("R", CultureInfo.InvariantCulture); }
            if (value is bool) { type = "b"; return (bool)value ? "1" : "0"; }
            if (value is DateTime) { type = "d"; return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture); }
            if (value is DateYearMonth) { type = "ym"; return ((DateYearMonth)value).Date.ToString("yyyy-MM", CultureInfo.InvariantCulture); }
            if (value is TimeSpan) { type = "t"; return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture); }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object ParseValue(string text, string type)
        {
            if (text == null)
                return null;
            switch (type)
            {
                case "n": return double.Parse(text, CultureInfo.InvariantCulture);
                case "b": return text == "1";
                case "d": return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "ym": return new DateYearMonth(DateTime.ParseExact(text, "yyyy-MM", CultureInfo.InvariantCulture));
                case "t": return TimeSpan.ParseExact(text, "c", CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        #endregion
    }
}
