/*
 * Holds the constants, static cursors, pens, brushes, timers and shared date and time input boxes
 * of the TableEditor partial class, which implements ISetTheme, together with each editor's
 * instance state. Static members are built once, when the type is first used, and every editor
 * instance shares them. Instance fields hold one editor's grid, owning MainForm, current table and
 * many bool flags. Cursor image paths are resolved under Application.StartupPath, so the files
 * must sit in Images/Cursor beside the executable.
 */
using C1.Win.C1Editor;
using C1.Win.C1FlexGrid;
using C1.Win.C1SplitContainer;
using C1.Win.C1Input;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System.Windows.Forms;
using System.Drawing;
using C1.Win.C1SuperTooltip;
using C1.Win.C1Command;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using System.Web;
using Galtetro.UI.Platform.TableFilter;
using C1.C1Excel;
using Formatting = Newtonsoft.Json.Formatting;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1Ribbon;
using Timer = System.Windows.Forms.Timer;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        private const int MAX_ROW_CONVERT_NUM = 10;
        /// <summary>
        /// The digit separator makes this 10000; like the other private consts, it is inlined
        /// wherever it is used.
        /// </summary>
        private const int _ctxCommandCheckCellMaxCount = 10_000;
        private FlexGridDecorator gridDecorator;

        #region Const
        
        /// <summary>
        /// Compile-time limits of 50000 rows and 50 columns; changing them changes every use site
        /// in this class at the next build.
        /// </summary>
        private const int MAX_ADD_ROWS_ONCE = 50000;
        private const int MAX_ADD_COLUMNS_ONCE = 50;

        /// <summary>
        /// Public const, so any other assembly that references it compiles the value 56 into itself
        /// and must be rebuilt to see a change.
        /// </summary>
        public const int MIN_ROW_NUMBER_COL_WIDTH = 56;

        #endregion
        #region Cursor & Pen

        // === 内部图片路径 ===
        private static readonly string cursorCrossImagePath =
            Path.Combine(Application.StartupPath, "Images", "Cursor", "Cross32.png");
        private static readonly string cursorTableImagePath =
            Path.Combine(Application.StartupPath, "Images", "Cursor", "Table32.png");
        private static readonly string cursorRowHeaderImagePath =
            Path.Combine(Application.StartupPath, "Images", "Cursor", "CursorRowHeader32.png");
        private static readonly string cursorColumnHeaderImagePath =
            Path.Combine(Application.StartupPath, "Images", "Cursor", "CursorColumnHeader32.png");
        /// <summary>
        /// Unlike the four PNG images above, this path points to a .cur cursor file; GetCursor
        /// receives both kinds.
        /// </summary>
        private static readonly string curFormatBrushImagePath =
            Path.Combine(Application.StartupPath, "Images", "Cursor", "formatBrush32.cur");

        // === cursors ===
        public static readonly Cursor CursorCross = ToolExtensions.GetCursor(cursorCrossImagePath);
        /// <summary>
        /// Static initializers in one file run in textual order, so the path fields above must stay
        /// declared before these cursor fields, or GetCursor would receive null paths.
        /// </summary>
        public static readonly Cursor CursorTable = ToolExtensions.GetCursor(cursorTableImagePath);
        public static readonly Cursor CursorRowHeader = ToolExtensions.GetCursor(cursorRowHeaderImagePath);
        public static readonly Cursor CursorColumnHeader = ToolExtensions.GetCursor(cursorColumnHeaderImagePath);
        private static readonly Cursor _curFormatBrush = ToolExtensions.GetCursor(curFormatBrushImagePath);

        // === pens ===
        internal static readonly Pen _penFormulaCell = ToolExtensions.CreateDashPen(Color.Blue, 2.0f);
        /// <summary>
        /// The thick and thin solid black pens differ only in width, 2.0 versus 0.5.
        /// </summary>
        private static readonly Pen _penThick = ToolExtensions.CreateSolidPen(Color.Black, 2.0f);
        private static readonly Pen _penThin = ToolExtensions.CreateSolidPen(Color.Black, 0.5f);
        public static readonly Pen PenResizeDragging = ToolExtensions.CreateSolidPen(Color.Gray, 2.0f);

        internal static readonly Pen _penFormulaRefRect = ToolExtensions.CreateDashPen(Color.Blue, 2f);
        /// <summary>
        /// Built directly rather than through ToolExtensions, so it starts as a plain solid pen of
        /// the same color and width as the dash pens.
        /// </summary>
        internal static readonly Pen _penAnimateDash = new Pen(Color.Blue, 2f);
        /// <summary>
        /// Alpha 30 out of 255 makes this blue fill about 12% opaque, so cells drawn beneath it
        /// stay readable.
        /// </summary>
        internal static readonly SolidBrush _brushFormulaRefRect = new SolidBrush(Color.FromArgb(30, 0, 0, 255));
        /// <summary>
        /// Not readonly and not initialized here, so it stays null until assigned, and any
        /// assignment affects every editor instance.
        /// </summary>
        internal static SolidBrush _cancelManualInputBackgroundBrush;

        #endregion
        #region Timer

        /// <summary>
        /// Static, so a single timer of each kind serves all editors; 10000 and 5000 are the values
        /// passed to CreateTimer.
        /// </summary>
        private static readonly System.Windows.Forms.Timer _timerFormulaHighlight = ToolExtensions.CreateTimer(10000);
        private static readonly System.Windows.Forms.Timer _timerWarningHighlight = ToolExtensions.CreateTimer(5000);
        #endregion
        #region Field & Property

        /// <summary>
        /// One static control shared by every editor; since a Windows Forms control has only one
        /// parent at a time, only one editor can host it at once.
        /// </summary>
        private static readonly C1TextBoxEx _dateEdit = new C1TextBoxEx { Mask = "0000/99/99", IsBorderless = true, SelectAllWhenFocused = SelectAllWhenFocusedMode.Always };
        private static readonly C1TextBoxEx _timeEdit = new C1TextBoxEx { Mask = "99:99", IsBorderless = true, SelectAllWhenFocused = SelectAllWhenFocusedMode.Always };

        internal C1FlexGridEx _grid;
        private readonly MainForm _owner;

        private Table _table;
        private Table _tableBeforeEnteringValidation;
        private bool _isUpdatingView = false;
        private bool _isStartingMouseDownFill;
        private bool _isSingleCellFill;
        private bool _isFilling = false;
        private bool _isSelectingHeaderCell;
        private bool _skipBeforeSelChange;
        internal bool _isEditingHeaders;
        internal bool _isFormatBrushing = false;

        private bool _isRowResizingMouseDown;
        private int _resizingRow;
        /// <summary>
        /// A single mouse-down point serves both row and column resizing, so the two resize paths
        /// share this field rather than each keeping its own.
        /// </summary>
        private Point _mouseDownLocation;
        private bool _isRowResizingStartedDragging;

        private bool _isColumnResizingMouseDown;
        private int _resizingColumn;
        private bool _isColumnResizingStartedDragging;

        private bool _isMouseOverCancelManualInputIcon = false;

        private C1SplitterPanel pnlValidation, pnlToolbar;
        internal C1SplitterPanel pnlGrid;
        #region old nav tree title bar
        private C1.Win.C1SplitContainer.C1SplitContainer _navTreeContainer;
        private C1.Win.C1SplitContainer.C1SplitterPanel _navTreeTitlePanel;
        private C1.Win.C1SplitContainer.C1SplitterPanel _navTreeGridPanel;
        /// <summary>
        /// Explicit null matches the default value for a reference field.
        /// </summary>
        private C1.Win.C1Command.C1ContextMenu _navTitleCtx = null;
        private bool _isMouseInStartEditingColHeaderImageRect = false;
        private bool _isMouseInColHeaderShowMoreMenuImageRect = false;
        private TableFilterContext _tableFilterContext;
        private CellRange AuxEditSelectionPreserve;
        private bool _isInPasting = false;

        private bool _hasDoubleClicked_EditingFormula = false;
        private bool _hasDoubleClicked_EditingValidation = false;
        #endregion
        /// <summary>
        /// 可校验表的提示颜色
        /// </summary>
        public static Color RemindColor = Color.Yellow;
        /// <summary>
        /// 警告提示编辑器是否已经被更新
        /// </summary>
        private int _warningUpdateTimes = 0;
        /// <summary>
        /// 进入编辑模式时记录公式文本
        /// </summary>
        private string _formulaTextBeforeEdit;
        #region 树形导航栏菜单栏
        /// <summary>
        /// These two flags start false and the image and brush fields start null, so code that
        /// reads them must handle the unset state.
        /// </summary>
        private bool _isMouseOverNavTreeTitlePanel = false;
        private bool _isMouseOverNavTreePanelMoreMenuIcon = false;
        private Bitmap _menuMoreOperationWhiteImage;
        private Brush _navTreeTitlePanelBackgroundBrush;
        #endregion




        #endregion
    }
}
