/*
 * Adds to the partial AppCommands class one get-only static property for each format, clipboard,
 * paragraph, insert, validation and ticket command. Each initializer runs once, in the class's
 * type initializer, so every read of a property returns the same object and state set on it stays
 * with that one command. C# merges the initializers of both partial files into that single
 * initializer but sets no order between the files, so an initializer here must not read a property
 * declared in AppCommands.cs.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The shared instances of the commands that AppCommandFormat.cs, Ticket.cs and
    /// AppCommandValidateDocument.cs hold; this part joins the build with those files.
    /// </summary>
    public static partial class AppCommands
    {
        public static AppCommandBackColor BackColor { get; } = new AppCommandBackColor();

        public static AppCommandForeColor ForeColor { get; } = new AppCommandForeColor();

        public static AppCommandBold Bold { get; } = new AppCommandBold();

        public static AppCommandItalic Italic { get; } = new AppCommandItalic();

        public static AppCommandGrowFont GrowFont { get; } = new AppCommandGrowFont();

        public static AppCommandShrinkFont ShrinkFont { get; } = new AppCommandShrinkFont();

        public static AppCommandTableFont TableFont { get; } = new AppCommandTableFont();

        public static AppCommandTableFontSize TableFontSize { get; } = new AppCommandTableFontSize();

        public static AppCommandWidthScale WidthScale { get; } = new AppCommandWidthScale();

        public static AppCommandHeightScale HeightScale { get; } = new AppCommandHeightScale();

        public static AppCommandRefreshDocument RefreshDocument { get; } = new AppCommandRefreshDocument();

        public static AppCommandRefreshRefTable RefreshRefTable { get; } = new AppCommandRefreshRefTable();

        public static AppCommandTablePrint TablePrint { get; } = new AppCommandTablePrint();

        public static AppCommandFileBatchPrint FileBatchPrint { get; } = new AppCommandFileBatchPrint();

        /// <summary>
        /// AppGroupClipboard adds Copy, Cut and Paste to its Commands in this order.
        /// </summary>
        public static AppCommandCopy Copy { get; } = new AppCommandCopy();

        public static AppCommandCut Cut { get; } = new AppCommandCut();

        public static AppCommandPaste Paste { get; } = new AppCommandPaste();

        /// <summary>
        /// These are separate from IndentCell and UnindentCell in AppCommands.cs, which are
        /// AppCommandAction instances calling TableEditor.Indent and Unindent.
        /// </summary>
        public static AppCommandUnindentFirstLine UnindentFirstLine { get; } = new AppCommandUnindentFirstLine();

        public static AppCommandIndentParagraph IndentParagraph { get; } = new AppCommandIndentParagraph();

        public static AppCommandUnindentParagraph UnindentParagraph { get; } = new AppCommandUnindentParagraph();

        /// <summary>
        /// AppGroupInsert adds InsertRefTable and then InsertVariable.
        /// </summary>
        public static AppCommandInsertRefTable InsertRefTable { get; } = new AppCommandInsertRefTable();

        public static AppCommandInsertVariable InsertVariable { get; } = new AppCommandInsertVariable();

        public static AppCommandValidateDocument ValidateDocument { get; } = new AppCommandValidateDocument();

        /// <summary>
        /// The ticket commands follow; the last two, TicketNav and TicketExport, are buttons whose
        /// clicks call SetNavColumns and ExportRecords on Program.MainForm.TicketInputEditor.
        /// </summary>
        public static AppCommandTicketMode TicketMode { get; } = new AppCommandTicketMode();

        public static AppCommandTicketReport TicketReport { get; } = new AppCommandTicketReport();

        /// <summary>
        /// Ticket row height has its own pair, separate from TitleIncreaseRowHeight and
        /// IncreaseRowHeight in AppCommands.cs.
        /// </summary>
        public static AppCommandTicketRowHeightIncrease TicketRowHeightIncrease { get; } = new AppCommandTicketRowHeightIncrease();

        public static AppCommandTicketRowHeightDecrease TicketRowHeightDecrease { get; } = new AppCommandTicketRowHeightDecrease();

        public static AppCommandTicketDelete TicketDelete { get; } = new AppCommandTicketDelete();

        public static AppCommandTicketSave TicketSave { get; } = new AppCommandTicketSave();

        public static AppCommandTicketPrevious TicketPrevious { get; } = new AppCommandTicketPrevious();

        public static AppCommandTicketNext TicketNext { get; } = new AppCommandTicketNext();

        public static AppCommandTicketDesign TicketDesign { get; } = new AppCommandTicketDesign();

        public static AppCommandTicketNav TicketNav { get; } = new AppCommandTicketNav();

        public static AppCommandTicketExport TicketExport { get; } = new AppCommandTicketExport();
    }
}
