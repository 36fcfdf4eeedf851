/*
 * Declares most of the ribbon's shared commands as get-only static properties of AppCommands, each
 * built once when the class is first used. Plain buttons and toggles get their own types; the five
 * table styles share AppCommandTableStyle and differ only by number, label and icon. The
 * alignment, indent, precision and row height entries are AppCommandAction instances, each given a
 * label, an icon and a lambda on the table editor. Groups such as AppGroupAlign and AppGroupIndent
 * add these instances to their Commands, so every holder of a command deals with the same object.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The shared command instances: a command placed in a group, or set by an editor, is always
    /// the one instance here.
    /// </summary>
    public static partial class AppCommands
    {
        public static AppCommandUserInfo UserInfo { get; } = new AppCommandUserInfo();

        public static AppCommandChangePassword ChangePassword { get; } = new AppCommandChangePassword();

        public static AppCommandValidateCurrentTable ValidateCurrentTable { get; } = new AppCommandValidateCurrentTable();

        public static AppCommandValidateAllTables ValidateAllTables { get; } = new AppCommandValidateAllTables();

        public static AppCommandPreviousError PreviousError { get; } = new AppCommandPreviousError();

        public static AppCommandNextError NextError { get; } = new AppCommandNextError();

        /// <summary>
        /// The three Title row height buttons call MainForm.TitleIncreaseRowHeight,
        /// TitleDecreaseRowHeight and TitleUnifyRowHeight; IncreaseRowHeight and DecreaseRowHeight
        /// at the end of the class call the table editor instead.
        /// </summary>
        public static AppCommandTitleIncreaseRowHeight TitleIncreaseRowHeight { get; } = new AppCommandTitleIncreaseRowHeight();

        public static AppCommandTitleDecreaseRowHeight TitleDecreaseRowHeight { get; } = new AppCommandTitleDecreaseRowHeight();

        public static AppCommandTitleUnifyRowHeight TitleUnifyRowHeight { get; } = new AppCommandTitleUnifyRowHeight();

        public static AppCommandSwitchTeam SwitchTeam { get; } = new AppCommandSwitchTeam();

        public static AppCommandTablePrintPreview TablePrintPreview { get; } = new AppCommandTablePrintPreview();

        /// <summary>
        /// ScalePageWidth and ScalePageHeight are independent toggles: pressing one sets
        /// Preview.WidthLock or HeightLock to true, releasing it sets false, and neither changes
        /// the other.
        /// </summary>
        public static AppCommandScalePageWidth ScalePageWidth { get; } = new AppCommandScalePageWidth();

        public static AppCommandScalePageHeight ScalePageHeight { get; } = new AppCommandScalePageHeight();

        public static AppCommandDocPreviousError DocPreviousError { get; } = new AppCommandDocPreviousError();

        public static AppCommandDocNextError DocNextError { get; } = new AppCommandDocNextError();

        public static AppCommandMoveLeftColumn MoveLeftColumn { get; } = new AppCommandMoveLeftColumn();

        public static AppCommandMoveRightColumn MoveRightColumn { get; } = new AppCommandMoveRightColumn();

        public static AppCommandIncreaseColumnWidth IncreaseColumnWidth { get; } = new AppCommandIncreaseColumnWidth();

        public static AppCommandDecreaseColumnWidth DecreaseColumnWidth { get; } = new AppCommandDecreaseColumnWidth();

        public static AppCommandMoveUpTicketRow MoveUpTicketRow { get; } = new AppCommandMoveUpTicketRow();

        public static AppCommandMoveDownTicketRow MoveDownTicketRow { get; } = new AppCommandMoveDownTicketRow();

        /// <summary>
        /// InternalNumber runs from 0 to 4 across the five styles, and each Resources image is read
        /// once here and kept in the command's readonly _icon. AppCommandTableStyle.Select lists
        /// these five properties by name, so a new style must also be added there, or it stays
        /// pressed when another style is chosen. Example: pressing TableStyle2 presses it, releases
        /// the other four, then calls MainForm.SetTableStyle(2); pressing it again goes through
        /// Unpressed, which presses it back.
        /// </summary>
        public static AppCommandTableStyle TableStyle0 { get; } = new AppCommandTableStyle(0, "样式一", Resources.TableStyle0);

        public static AppCommandTableStyle TableStyle1 { get; } = new AppCommandTableStyle(1, "样式二", Resources.TableStyle1);

        public static AppCommandTableStyle TableStyle2 { get; } = new AppCommandTableStyle(2, "样式三", Resources.TableStyle2);

        public static AppCommandTableStyle TableStyle3 { get; } = new AppCommandTableStyle(3, "样式四", Resources.TableStyle3);

        public static AppCommandTableStyle TableStyleNoLine { get; } = new AppCommandTableStyle(4, "无线条", Resources.TableStyleNoLine);

        /// <summary>
        /// RowOwnerExclusive and RowOwnerLoad are separate toggles calling SetRowOwnerExclusive and
        /// SetRowOwnerLoad with true or false; pressing one does not release the other.
        /// </summary>
        public static AppCommandRowOwnerExclusive RowOwnerExclusive { get; } = new AppCommandRowOwnerExclusive();

        public static AppCommandRowOwnerLoad RowOwnerLoad { get; } = new AppCommandRowOwnerLoad();

        public static AppCommandGenerateBatchFormula GenerateBatchFormula { get; } = new AppCommandGenerateBatchFormula();

        public static AppCommandInformation Information { get; } = new AppCommandInformation();

        /// <summary>
        /// Each AppCommandAction lambda reads Program.MainForm only when it runs, not when the
        /// instance is built, so initializing AppCommands does not need the main form. The nine
        /// alignment entries go row by row, top then middle then bottom, and left to right within
        /// each row.
        /// </summary>
        public static AppCommandAction AlignTopLeft { get; } = new AppCommandAction("左上对齐", Resources.tb_AlignTopLeft, () => Program.MainForm.TableEditor.RibbonTopLeftClicked());

        public static AppCommandAction AlignTopCenter { get; } = new AppCommandAction("中上对齐", Resources.tb_AlignTopCenter, () => Program.MainForm.TableEditor.RibbonTopCenterClicked());

        public static AppCommandAction AlignTopRight { get; } = new AppCommandAction("右上对齐", Resources.tb_AlignTopRight, () => Program.MainForm.TableEditor.RibbonTopRightClicked());

        public static AppCommandAction AlignMiddleLeft { get; } = new AppCommandAction("左中对齐", Resources.tb_AlignMiddleLeft, () => Program.MainForm.TableEditor.RibbonMiddleLeftClicked());

        public static AppCommandAction AlignMiddleCenter { get; } = new AppCommandAction("中中对齐", Resources.tb_AlignMiddleCenter, () => Program.MainForm.TableEditor.RibbonMiddleCenterClicked());

        public static AppCommandAction AlignMiddleRight { get; } = new AppCommandAction("右中对齐", Resources.tb_AlignMiddleRight, () => Program.MainForm.TableEditor.RibbonMiddleRightClicked());

        public static AppCommandAction AlignBottomLeft { get; } = new AppCommandAction("左下对齐", Resources.tb_AlignBottomLeft, () => Program.MainForm.TableEditor.RibbonBottomLeftClicked());

        public static AppCommandAction AlignBottomCenter { get; } = new AppCommandAction("中下对齐", Resources.AlignBottomCenter, () => Program.MainForm.TableEditor.RibbonBottomCenterClicked());

        public static AppCommandAction AlignBottomRight { get; } = new AppCommandAction("右下对齐", Resources.tb_AlignBottomRight, () => Program.MainForm.TableEditor.RibbonBottomRightClicked());

        public static AppCommandAction IndentCell { get; } = new AppCommandAction("增加缩进", Resources.IndentCell, () => Program.MainForm.TableEditor.Indent());

        public static AppCommandAction UnindentCell { get; } = new AppCommandAction("减少缩进", Resources.UnindentCell, () => Program.MainForm.TableEditor.Unindent());

        public static AppCommandAction MorePrecision { get; } = new AppCommandAction("增加小数位数", Resources.MorePrecision, () => Program.MainForm.TableEditor.MorePrecision());

        public static AppCommandAction LessPrecision { get; } = new AppCommandAction("减少小数位数", Resources.LessPrecision, () => Program.MainForm.TableEditor.LessPrecision());

        /// <summary>
        /// Same label and icon as TitleIncreaseRowHeight, but the lambda calls
        /// TableEditor.RibbonIncreaseRowHeightClicked rather than a title method.
        /// </summary>
        public static AppCommandAction IncreaseRowHeight { get; } = new AppCommandAction("增加行高", Resources.IncreaseRowHeight, () => Program.MainForm.TableEditor.RibbonIncreaseRowHeightClicked());

        public static AppCommandAction DecreaseRowHeight { get; } = new AppCommandAction("减少行高", Resources.DecreaseRowHeight, () => Program.MainForm.TableEditor.RibbonDecreaseRowHeightClicked());
    }
}
