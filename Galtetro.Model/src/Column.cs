using System.Drawing;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A column of a table: caption, column formula (text), style, caption style, width,
    /// visibility, lock and permissions. The column's style is the middle step of its cells'
    /// style cascade.
    /// </summary>
    public partial class Column
    {
        public const int DefaultWidth = 100;

        internal Column(Table table, Id64 id)
        {
            Table = table;
            Id = id;
            Permissions = new ObjectPermissions(() => Table.Project, () => Table.TreeNode?.Permissions);
        }

        public Id64 Id { get; internal set; }

        public Table Table { get; internal set; }

        public int Index { get; internal set; }

        public string Caption
        {
            get { return _caption; }
            set { UpdateCaption(value); }
        }
        private string _caption = string.Empty;

        public string CaptionDisplay
        {
            get { return string.IsNullOrEmpty(Caption) ? GetLetter(Index) : Caption; }
        }

        public string CaptionFormula { get; internal set; }

        /// <summary>
        /// The formula every cell of the column takes, as text.
        /// </summary>
        public string Formula { get; internal set; }

        public bool HasFormula
        {
            get { return !string.IsNullOrEmpty(Formula); }
        }

        public CellStyle Style { get; internal set; }

        /// <summary>
        /// A copy of the column's caption style, which a caller may change and give back through
        /// UpdateCaptionStyle; a column without one shows black, centred text.
        /// </summary>
        public CellStyle CaptionStyle
        {
            get { var style = new CellStyle { Id = _captionStyle?.Id ?? 0 }; style.CopyFrom(_captionStyle ?? DefaultCaptionStyle); return style; }
            internal set { _captionStyle = value; }
        }

        private CellStyle _captionStyle;

        private static readonly CellStyle DefaultCaptionStyle = new CellStyle { ForeColor = Color.Black, Align = CellTextAlign.MiddleCenter, FontFamily = "宋体", FontSize = 10.5f, Bold = true, Italic = false };

        public bool Visible { get; internal set; } = true;

        public int Width
        {
            get { return _width; }
            set { UpdateWidth(value); }
        }
        private int _width = DefaultWidth;

        public bool IsLocked { get; set; }

        public ObjectPermissions Permissions { get; }

        /// <summary>
        /// Removed once the column is taken out of its table.
        /// </summary>
        public SyncStatus Status { get; internal set; }

        public ColumnSubtotal SubtotalAttributes { get; internal set; }

        /// <summary>
        /// The column's part in a consolidation; null for a column that has none.
        /// </summary>
        public ConsolidateAttributes ConsolidateAttributes { get; internal set; }

        public CrossAttributes CrossAttributes { get; } = new CrossAttributes();

        /// <summary>
        /// Whether the column formula fills the column with rows of its own (Distinct, DistinctF),
        /// which makes the table's values follow the formula.
        /// </summary>
        public bool IsExistFillFormula
        {
            get
            {
                var f = (Formula ?? string.Empty).TrimStart('=', ' ');
                return f.StartsWith("Distinct(", System.StringComparison.OrdinalIgnoreCase) || f.StartsWith("DistinctF(", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Whether the column has a formula whose results may be typed over.
        /// </summary>
        public bool IsAllowManualInputValueFormulaColumn
        {
            get { return HasFormula && (Style?.Format?.IsAllowEditOnExistFormula ?? false); }
        }

        /// <summary>
        /// The name formulas use for the column: its caption, with the column number when another
        /// column has the same caption, or the column letter when it has none.
        /// </summary>
        public string GetUniqueFormulaName()
        {
            if (string.IsNullOrEmpty(Caption))
                return GetLetter(Index);
            return Table.Columns.Count(c => c.Caption == Caption) > 1 ? Caption + "#" + (Index + 1) : Caption;
        }

        public Font GetCaptionFont()
        {
            var family = CaptionStyle?.FontFamily ?? Table.DefaultStyle?.FontFamily ?? "宋体";
            var size = CaptionStyle?.FontSize ?? Table.DefaultStyle?.FontSize ?? 10.5f;
            var style = (CaptionStyle?.Bold ?? true) ? FontStyle.Bold : FontStyle.Regular;
            return new Font(family, size, style);
        }

        public void UpdateCaption(string caption)
        {
            _caption = caption ?? string.Empty;
            Table.TagStructureDirty();
        }

        /// <exception cref="FormulaNotApplicableException">The formula calls a function the engine does not have.</exception>
        public void UpdateCaptionFormula(string formula)
        {
            if (!string.IsNullOrEmpty(formula))
                new FormulaEvaluator(formula).CheckFunctions();
            CaptionFormula = formula;
            Table.TagStructureDirty();
        }

        /// <exception cref="FormulaSyntaxException">The formula does not parse.</exception>
        /// <exception cref="FormulaNotApplicableException">The formula calls a function the engine does not have.</exception>
        public void UpdateFormula(string formula)
        {
            if (!string.IsNullOrEmpty(formula))
                new FormulaEvaluator(formula).CheckFunctions();
            Formula = formula;
            Table.TagStructureDirty();
        }

        public void UpdateLocked(bool locked)
        {
            IsLocked = locked;
            Table.TagStructureDirty();
        }

        /// <summary>
        /// The data format of the column's style (the plain one when it has none).
        /// </summary>
        public DataFormat GetFormat()
        {
            return Style != null && Style.Format.HasValue ? Style.Format.Value : new DataFormat();
        }

        public void UpdateStyle(CellStyle style)
        {
            Style = Table.CellStyles.Contains(style) ? style : Table.CellStyles.MutateAndGet(style, null);
            Table.TagStructureDirty();
        }

        public void UpdateCaptionStyle(CellStyle style)
        {
            CaptionStyle = Table.CellStyles.Contains(style) ? style : Table.CellStyles.MutateAndGet(style, null);
            Table.TagStructureDirty();
        }

        public void UpdateSubtotalAttribs(ColumnSubtotal subtotal)
        {
            SubtotalAttributes = subtotal;
            Table.TagStructureDirty();
        }

        public void UpdateConsolidateAttribs(ConsolidateAttributes attributes)
        {
            ConsolidateAttributes = attributes;
            Table.TagStructureDirty();
        }

        internal string SerializeConsolidateAttributes()
        {
            return ConsolidateAttributes == null ? null : JsonConvert.SerializeObject(ConsolidateAttributes, Id64JsonConverter.Settings);
        }

        internal void DeserializeConsolidateAttributes(string text)
        {
            ConsolidateAttributes = string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<ConsolidateAttributes>(text, Id64JsonConverter.Settings);
        }

        public void UpdateVisible(bool visible)
        {
            Visible = visible;
            Table.TagStructureDirty();
        }

        public void UpdateWidth(int width)
        {
            _width = width;
            Table.TagStructureDirty();
        }

        public void SortAscending()
        {
            Table.Rows.SortBy(new[] { new TableSortRule.ColumnSortSetting { ColumnId = Id, OrderType = TableSortRule.SortOrder.ASC } });
        }

        public void SortDescending()
        {
            Table.Rows.SortBy(new[] { new TableSortRule.ColumnSortSetting { ColumnId = Id, OrderType = TableSortRule.SortOrder.DESC } });
        }

        /// <summary>
        /// A, B, …, Z, AA, AB, … for 0, 1, ….
        /// </summary>
        internal static string GetLetter(int index)
        {
            var s = string.Empty;
            for (int i = index + 1; i > 0; i = (i - 1) / 26)
                s = (char)('A' + (i - 1) % 26) + s;
            return s;
        }
    }
}
