/*
 * Declares, as fields of the partial TableEditor, the objects behind the editor's right-click
 * menus and toolbar: context menus, commands, submenus and command links. It also declares the
 * colors, brushes and helper objects used for drawing, tooltips and find/replace, and the
 * constructor that builds the editor for a MainForm. In C1Command, a C1Command holds an action
 * with its text, image, Enabled, Visible and Checked state, and a C1CommandLink places a command
 * inside one menu or toolbar. A C1CommandMenu is a command that opens a submenu of its own links.
 * Field initializers run before any constructor body, so every object declared here already exists
 * when the constructor calls Initialize, AttachTooltip and SetTheme. The constructor also ties
 * each editor to two singletons: the theme manager and the member manager's cell-change event.
 */
using C1.Win.C1Command;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        #region 行的右键菜单
        /// <summary>
        /// Nine C1ContextMenu popups are declared from here to ctxTableHeader, plus
        /// ctxToolbarTables further down, for ten in all; each is a separate popup object with its
        /// own CommandLinks collection, so a command shown in several of them needs one link per
        /// popup.
        /// </summary>
        private readonly C1.Win.C1Command.C1ContextMenu ctxEmpty = new C1.Win.C1Command.C1ContextMenu();/*空白区域的右键菜单*/
        private readonly C1.Win.C1Command.C1ContextMenu ctxRow = new C1.Win.C1Command.C1ContextMenu();
        private readonly C1.Win.C1Command.C1ContextMenu ctxColumn = new C1.Win.C1Command.C1ContextMenu();
        private readonly C1.Win.C1Command.C1ContextMenu ctxRange = new C1.Win.C1Command.C1ContextMenu();/*区域*/
        private readonly C1.Win.C1Command.C1ContextMenu ctxLock = new C1.Win.C1Command.C1ContextMenu();/*锁定*/
        private readonly C1.Win.C1Command.C1ContextMenu ctxCell = new C1.Win.C1Command.C1ContextMenu();
        private readonly C1.Win.C1Command.C1ContextMenu ctxColHeader = new C1.Win.C1Command.C1ContextMenu();
        private readonly C1.Win.C1Command.C1ContextMenu ctxHeaderCell = new C1.Win.C1Command.C1ContextMenu();
        private readonly C1.Win.C1Command.C1ContextMenu ctxTableHeader = new C1.Win.C1Command.C1ContextMenu();//表格头
        /// <summary>
        /// Most stems come as an lnk/cmd pair, where the link is a placement and the command is the
        /// action; a link only shows something once its Command is set, and state such as Enabled
        /// or Visible lives on the command, so it is shared by every link pointing at that command.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkAppendRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAppendRows = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAppendColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAppendColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkInsertRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdInsertRows = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// lnkAppendRows2 and lnkAppendColumns2 have no cmdAppendRows2 or cmdAppendColumns2 beside
        /// them; a second link like this can point at the existing command, which shows the same
        /// action, with the same handler and state, in a second menu.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkAppendRows2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveRows = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// The move-up and move-down pair act on rows; the separate cmdMoveRowToTop and
        /// cmdMoveRowToBottom further down are distinct objects with their own captions and
        /// handlers.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkMoveUpRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMoveUpRows = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkMoveDownRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMoveDownRows = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSetHeight = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSetHeight = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// cmdAlign is a C1CommandMenu rather than a plain command, so its link opens a submenu
        /// instead of running an action; six links to alignment (lnkAlign and lnkAlign2 through
        /// lnkAlign6) are declared in this file, one per placement.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu cmdAlign = new C1.Win.C1Command.C1CommandMenu();
        /// <summary>
        /// The nine alignment commands from here to cmdAlignBottomRight cover each pairing of top,
        /// middle or bottom with left, center or right, so a new alignment option means adding
        /// another cmd/lnk pair like these.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignTopLeft = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignTopLeft = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignTopCenter = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignTopCenter = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignTopRight = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignTopRight = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignMiddleLeft = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignMiddleLeft = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignMiddleCenter = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignMiddleCenter = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignMiddleRight = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignMiddleRight = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignBottomLeft = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignBottomLeft = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignBottomCenter = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignBottomCenter = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlignBottomRight = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAlignBottomRight = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkInsertColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdInsertColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAppendColumns2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSetColumnWidth = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSetColumnWidth = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Four data-type links (lnkDataType, 2, 3 and 4) share the single cmdDataType submenu, and
        /// cmdDataTypeString is the only data-type entry declared in this file.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkDataType = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkDataType2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkDataType3 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu cmdDataType = new C1.Win.C1Command.C1CommandMenu();
        private readonly C1.Win.C1Command.C1CommandLink lnkDataTypeString = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdDataTypeString = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign2 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// This ascending/descending pair is separate from cmdSortAscending2 and cmdSortDescending2
        /// declared later; because they are different objects, disabling or hiding one pair leaves
        /// the other unchanged.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkSortAscending = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSortAscending = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSortDescending = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSortDescending = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// cmdSubtotal is declared before its link here, unlike most pairs; declaration order of
        /// fields has no effect on menu order, which follows the order links are added to a menu.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdSubtotal = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSubtotal = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkCancelSubtotal = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCancelSubtotal = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Three fill commands (copy, sequence and blank) each have exactly one link declared here.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkCopyFill = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCopyFill = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSequenceFill = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSequenceFill = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1Command cmdBlankFill = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkBlankFill = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign3 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Cut, copy and paste each get a second link (lnkCut2, lnkCopy2, lnkPaste2) later;
        /// cmdPaste is a C1CommandMenu, so paste opens a submenu holding the value, format and
        /// formula paste commands that follow.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkCut = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCut = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkCopy = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCopy = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkPaste = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu cmdPaste = new C1.Win.C1Command.C1CommandMenu();
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteValue = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteValue = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteFormat = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteFormat = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteFormula = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Editing and removing formulas are separate commands; lnkRemoveFormula2 gives
        /// cmdRemoveFormula a second placement, while cmdRemoveColumnFormula is its own command
        /// with its own handler.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkEditFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdEditFormula = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveFormula = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveFormula2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveColumnFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveColumnFormula = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign4 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkCut2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkCopy2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkPaste2 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Merging has two variants (every horizontal run and a plain merge) plus unmerge, each its
        /// own command object.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkMergeEveryHorizontalCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMergeEveryHorizontalCells = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkMergeCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMergeCells = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnmergeCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdUnmergeCells = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Lock and unlock each have a second link (lnkLockCells2, lnkUnlockCells2); ctxLock,
        /// declared above, is one popup they can sit in.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkLockCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdLockCells = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkLockCells2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnlockCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdUnlockCells = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnlockCells2 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdSumColumns has three links (lnkSumColumns, 2 and 3) but one command, so its enabled
        /// state is the same wherever it appears; cmdCancelSumColumns has a single link.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdSumColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkSumColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkSumColumns2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkSumColumns3 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkCancelSumColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCancelSumColumns = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Column and row locking, column hiding and showing, and freezing and unfreezing are each
        /// split into two opposite commands rather than one toggle, so each direction can be
        /// enabled or hidden on its own.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkLockColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdLockColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnlockColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdUnlockColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkLockRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdLockRows = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnlockRows = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdUnlockRows = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkHideColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdHideColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkShowColumns = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdShowColumns = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkFreezeColumn = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdFreezeColumn = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkUnfreezeColumn = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdUnfreezeColumn = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// Custom and fixed column captions are two separate commands, as are allow and forbid
        /// manual input below.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkCustomColumnCaption = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCustomColumnCaption = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkFixedColumnCaption = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdFixedColumnCaption = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1Command cmdAllowManualInputValue = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAllowManualInputValue = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdForbiddenManualInputValue = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkForbiddenManualInputValue = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdCalculateTable and cmdCalculateTable2 are distinct commands, as are cmdValidateTable
        /// and cmdValidateTable2; a change to one's Enabled or Visible state does not reach its
        /// counterpart.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdCalculateTable = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1Command cmdAutoCollect = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAutoCollect = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCalculateTable2 = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkCalculateTable3 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdValidateTable = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1Command cmdValidateTable2 = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkValidateTable3 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// The two collect-fill commands each come with one link of their own.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdCollectFill = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkCollectFill = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCollectFill2 = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkCollectFill2 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// mnuColumnAccess and mnuRowAccess are C1CommandMenu submenus like cmdAlign despite the
        /// different prefix; each has one "All" command declared here.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkColumnAccess = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu mnuColumnAccess = new C1.Win.C1Command.C1CommandMenu();
        private readonly C1.Win.C1Command.C1CommandLink lnkColumnAccessAll = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdColumnAccessAll = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkRowAccess = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu mnuRowAccess = new C1.Win.C1Command.C1CommandMenu();
        private readonly C1.Win.C1Command.C1CommandLink lnkRowAccessAll = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRowAccessAll = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// cmdAddFootRow has two links; lnkSubtotalTable and cmdSubtotalTable that follow are
        /// separate from the cmdSubtotal pair above.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdAddFootRow = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkAddFootRow = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAddFootRow2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkSubtotalTable = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSubtotalTable = new C1.Win.C1Command.C1Command();
        /// <summary>
        /// cmdRowRole is another submenu command; its entries are not declared among these fields.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandLink lnkRowRole = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandMenu cmdRowRole = new C1.Win.C1Command.C1CommandMenu();
        /// <summary>
        /// From here on, many commands set Text and Image in their initializer ("排序规则" means sort
        /// rule); these are evaluated once per editor as the fields are built, and the images come
        /// from the generated Resources and ContextResources classes.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdSortRule = new C1.Win.C1Command.C1Command() { Text = "排序规则", Image = Galtetro.UI.Platform.Properties.Resources.ctxSortRule };
        private readonly C1.Win.C1Command.C1CommandLink lnkSortRule = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdAuxEdit has four links (lnkAuxEdit to lnkAuxEdit4); its caption ends in an ellipsis,
        /// the usual mark that the command opens further input.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdAuxEdit = new C1.Win.C1Command.C1Command() { Text = "下拉列表...", Image = Galtetro.UI.Platform.Properties.Resources.ComboList16 };
        private readonly C1.Win.C1Command.C1CommandLink lnkAuxEdit = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAuxEdit2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAuxEdit3 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdEditComment has three links, so it is one command reused across three placements.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdEditComment = new C1.Win.C1Command.C1Command() { Text = "编辑注释...", Image = Galtetro.UI.Platform.Properties.ContextResources.ctxParagraphComment };
        private readonly C1.Win.C1Command.C1CommandLink lnkEditComment = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkEditComment2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkEditComment3 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Properties here resolves to Galtetro.UI.Platform.Properties because this code sits in
        /// that namespace, so it is the same resource class as the fully qualified references
        /// above.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdLedgerCollectFormulaEdit = new C1.Win.C1Command.C1Command() { Text = "采数公式", Image = Properties.Resources.TableCollect16 };
        private readonly C1.Win.C1Command.C1CommandLink lnkLedgerCollectFormulaEdit = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Footer and the maker and checker sign commands each have one link; their text and images
        /// are not set in these initializers.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdFoot = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkFoot = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMakerSign = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkMakerSign = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCheckerSign = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkCheckerSign = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Visible is computed from SoftwareLicenseManager.IsShowHelpDocumentButton() once, while
        /// this editor's fields are initialized; anything that method reads later has no effect
        /// unless Visible is assigned again.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdHelpCenter = new C1.Win.C1Command.C1Command() { Image = Properties.Resources.HelpCenter, Text = "帮助中心", Visible = SoftwareLicenseManager.IsShowHelpDocumentButton() };
        private readonly C1.Win.C1Command.C1CommandLink lnkHelpCenter = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// ctxToolbarTables is a tenth context menu, separate from the nine declared at the top,
        /// even though cmdToolbarTables beside it is a plain command.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdHideToolbar = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkHideToolbar = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdToolbarTables = new C1.Win.C1Command.C1Command();
        private readonly C1.Win.C1Command.C1CommandLink lnkToolbarTables = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1ContextMenu ctxToolbarTables = new C1.Win.C1Command.C1ContextMenu();

        /// <summary>
        /// Back and forward carry images and captions ("后退" back, "前进" forward) set inline, and
        /// each has one link.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdBack = new C1.Win.C1Command.C1Command() { Image = Resources.back32, Text = "后退" };
        private readonly C1.Win.C1Command.C1CommandLink lnkBack = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdForward = new C1.Win.C1Command.C1Command() { Image = Resources.forward32, Text = "前进" };
        private readonly C1.Win.C1Command.C1CommandLink lnkForward = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign5 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdRemoveColHeaderFormula and cmdRemoveHeaderCellFormula below use the same
        /// ContextResources.ctxDeleteFormula image but are different commands with different
        /// captions.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdRemoveColHeaderFormula = new C1.Win.C1Command.C1Command() { Text = "删除公式", Image = Properties.ContextResources.ctxDeleteFormula };
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveColHeaderFormula = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// mnuRowConvertTo is a submenu captioned "convert to"; the four commands after it (main
        /// title, subtitle, table column header and footer signature) set captions only, with no
        /// images.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandMenu mnuRowConvertTo = new C1.Win.C1Command.C1CommandMenu() { Text = "转换为" };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowConvertTo = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRowConvertToTitle = new C1.Win.C1Command.C1Command() { Text = "主标题" };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowConvertToTitle = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRowConvertToSubtitle = new C1.Win.C1Command.C1Command() { Text = "副标题" };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowConvertToSubtitle = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRowConvertToColHeader = new C1.Win.C1Command.C1Command() { Text = "表格列头" };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowConvertToColHeader = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRowConvertToFoot = new C1.Win.C1Command.C1Command() { Text = "表底签名" };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowConvertToFoot = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// The copy/paste header-cell formula commands have the same captions as
        /// cmdCopyColumnFormula and cmdPasteColumnFormula below, yet they are separate objects, so
        /// two menus can show identical text while running different handlers.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdCopyHeaderCellFormula = new C1.Win.C1Command.C1Command() { Text = "复制列公式" };
        private readonly C1.Win.C1Command.C1CommandLink lnkCopyHeaderCellFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteHeaderCellFormula = new C1.Win.C1Command.C1Command() { Text = "粘贴列公式" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteHeaderCellFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveHeaderCellFormula = new C1.Win.C1Command.C1Command() { Text = "删除列公式", Image = Properties.ContextResources.ctxDeleteFormula };
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveHeaderCellFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAuxEdit4 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkDataType4 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1CommandLink lnkAlign6 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// This second ascending/descending pair sets its text and images inline, unlike the first
        /// pair, which leaves them unset here.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdSortAscending2 = new C1.Win.C1Command.C1Command() { Text = "升序排序", Image = Galtetro.UI.Platform.Properties.ContextResources.ctxAscending };
        private readonly C1.Win.C1Command.C1CommandLink lnkSortAscending2 = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdSortDescending2 = new C1.Win.C1Command.C1Command() { Text = "降序排序", Image = Galtetro.UI.Platform.Properties.ContextResources.ctxDescending };
        private readonly C1.Win.C1Command.C1CommandLink lnkSortDescending2 = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdSumHeaderCells is captioned "generate total row" and shares its ctxTotal image with
        /// no other command in this file.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdSumHeaderCells = new C1.Win.C1Command.C1Command() { Text = "生成合计行", Image = Galtetro.UI.Platform.Properties.ContextResources.ctxTotal };
        private readonly C1.Win.C1Command.C1CommandLink lnkSumHeaderCells = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdCopyColumnFormula = new C1.Win.C1Command.C1Command() { Text = "复制列公式" };
        private readonly C1.Win.C1Command.C1CommandLink lnkCopyColumnFormula = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteColumnFormula = new C1.Win.C1Command.C1Command() { Text = "粘贴列公式" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteColumnFormula = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// CloseOnItemClick = false keeps this submenu open after one of its items is clicked, so
        /// several items can be picked in one visit; it is the only menu here with that setting.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandMenu mnuRowOwnerShare = new C1.Win.C1Command.C1CommandMenu() { Text = "行独占权限分享", CloseOnItemClick = false, Image = Properties.Resources.RowOwnerShare16 };
        private readonly C1.Win.C1Command.C1CommandLink lnkRowOwnerShare = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Cell collect settings and the three attachment commands (insert, delete, export) each
        /// have one link; only insert and delete carry images.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdCellCollect = new C1.Win.C1Command.C1Command() { Text = "单元格采账设置" };
        private readonly C1.Win.C1Command.C1CommandLink lnkCellCollect = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdAddAttachment = new C1.Win.C1Command.C1Command() { Text = "插入单元格附件", Image = Properties.Resources.ctxAttachment };
        private readonly C1.Win.C1Command.C1CommandLink lnkAddAttachment = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdRemoveAttachment = new C1.Win.C1Command.C1Command() { Text = "删除单元格附件", Image = Properties.Resources.ctxRemoveAttachment };
        private readonly C1.Win.C1Command.C1CommandLink lnkRemoveAttachment = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdExportAttachment = new C1.Win.C1Command.C1Command() { Text = "导出单元格附件" };
        private readonly C1.Win.C1Command.C1CommandLink lnkExportAttachment = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdCopyColumns is captioned "copy columns"; the CopiedColumns list declared below is
        /// separate from it.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdCopyColumns = new C1.Win.C1Command.C1Command() { Text = "复制列" };
        private readonly C1.Win.C1Command.C1CommandLink lnkCopyColumns = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdAdvancedPaste is a submenu, and the seven cmdPaste* commands after it paste as
        /// Distinct, DistinctF, VLookUp or SumIf column formulas, or as plain, tree or table
        /// drop-down lists.
        /// </summary>
        private readonly C1.Win.C1Command.C1CommandMenu cmdAdvancedPaste = new C1.Win.C1Command.C1CommandMenu() { Text = "高级粘贴" };
        private readonly C1.Win.C1Command.C1CommandLink lnkAdvancedPaste = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteDistinct = new C1.Win.C1Command.C1Command() { Text = "粘贴为去重填充列公式：Distinct" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteDistinct = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteFilter = new C1.Win.C1Command.C1Command() { Text = "粘贴为筛选填充列公式：DistinctF" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteFilter = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteVLookUp = new C1.Win.C1Command.C1Command() { Text = "粘贴为条件找值列公式：VLookUp" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteVLookUp = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteSumIf = new C1.Win.C1Command.C1Command() { Text = "粘贴为条件汇总列公式：SumIf" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteSumIf = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteSimpleList = new C1.Win.C1Command.C1Command() { Text = "粘贴为常规下拉列表" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteSimpleList = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteTreeList = new C1.Win.C1Command.C1Command() { Text = "粘贴为树形下拉列表" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteTreeList = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdPasteTableList = new C1.Win.C1Command.C1Command() { Text = "粘贴为表式下拉列表" };
        private readonly C1.Win.C1Command.C1CommandLink lnkPasteTableList = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Move to first row and move to last row are separate commands from the move-up and
        /// move-down pair above.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdMoveRowToTop = new C1.Win.C1Command.C1Command() { Text = "移至首行" };
        private readonly C1.Win.C1Command.C1CommandLink lnkMoveRowToTop = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdMoveRowToBottom = new C1.Win.C1Command.C1Command() { Text = "移至末行" };
        private readonly C1.Win.C1Command.C1CommandLink lnkMoveRowToBottom = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// cmdTicketInputMode is captioned "form mode"; cmdDesignTicket below is a separate command
        /// captioned "design form", with its own image.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdTicketInputMode = new C1.Win.C1Command.C1Command() { Text = "表单模式" };
        private readonly C1.Win.C1Command.C1CommandLink lnkTicketInputMode = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// CheckAutoToggle = true makes C1Command flip Checked on each click before handlers run,
        /// so code reading Checked in the click handler sees the new state.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdLockTable = new C1.Win.C1Command.C1Command() { Text = "锁定表格", CheckAutoToggle = true };
        private readonly C1.Win.C1Command.C1CommandLink lnkLockTable = new C1.Win.C1Command.C1CommandLink();
        /// <summary>
        /// Export and form-design commands close the list, each with one link.
        /// </summary>
        private readonly C1.Win.C1Command.C1Command cmdExportTable = new C1.Win.C1Command.C1Command() { Text = "导出表格" };
        private readonly C1.Win.C1Command.C1CommandLink lnkExportTable = new C1.Win.C1Command.C1CommandLink();
        private readonly C1.Win.C1Command.C1Command cmdDesignTicket = new C1.Win.C1Command.C1Command() { Text = "设计表单", Image = Resources.TicketMode };
        private readonly C1.Win.C1Command.C1CommandLink lnkDesignTicket = new C1.Win.C1Command.C1CommandLink();
        #endregion

        #region Variables
        /// <summary>
		/// 粘贴的列设置
		/// </summary>
		private List<global::Galtetro.Model.Column> CopiedColumns { get; } = new List<global::Galtetro.Model.Column>();

        /// <summary>
        /// 高亮状态颜色
        /// </summary>
        private readonly Color _filterColor = Color.FromArgb(231, 69, 5);

        #region 表格查找替换
        /// <summary>
        /// One find/replace factory per editor; readonly keeps the reference fixed for the editor's
        /// lifetime.
        /// </summary>
        private readonly Controls.TableFindFactory tableReplaceFactory = new Controls.TableFindFactory();
        #endregion

        #region 批注
        /// <summary>
        /// _ttpComment is internal and not readonly, so other types in this assembly can read or
        /// reassign it; Opacity 0.8 and IsBalloon are applied once at construction.
        /// </summary>
        internal Controls.TooltipBox _ttpComment = new Controls.TooltipBox { Opacity = 0.8, IsBalloon = true };
        /// <summary>
        /// tooltipManager is created alongside _ttpComment, one per editor.
        /// </summary>
        private readonly Controls.TooltipManager tooltipManager = new Controls.TooltipManager();
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// Builds an editor for the given MainForm; all fields above are already initialized before
        /// the first statement here runs.
        /// </summary>
        public TableEditor(MainForm owner)
        {
            // The owner is stored first, so it is in place for every call that follows in this
            // constructor.
            _owner = owner;
            // A new FormControlFormula is assigned before Initialize runs, so it already holds
            // this instance during that call.
            FormControlFormula = new FormControlFormula();
            // Initialize receives the same owner that was just stored in _owner.
            Initialize(owner);
            // AttachTooltip runs after Initialize and before SetTheme, in this fixed order.
            AttachTooltip();

            // SetTheme, the ISetTheme member, is called directly once here, after the calls above.
            SetTheme();
            // Registers this editor with the ThemeManager singleton, which takes it as an
            // ISetTheme.
            UI.Controls.ThemeManager.GetInstance().Register(this);

            // += adds a delegate bound to this editor to the MemberManager singleton's event; the
            // singleton then holds a reference to the editor and calls
            // TableEditor_TableCellChanged on every raise until the handler is removed with -=,
            // and each new editor adds its own handler.
            MemberManager.GetInstance().TableCellChanged += TableEditor_TableCellChanged;
        }
        #endregion

        #region 工具栏
        /// <summary>
        /// The toolbar is created once per editor with a get-only property, so callers can
        /// configure it but cannot replace it; ShowToolTips is off and the first delimiter is
        /// hidden.
        /// </summary>
        public C1.Win.C1Command.C1ToolBar ToolBar { get; } = new C1ToolBar { HideFirstDelimiter = true, ShowToolTips = false };
        #endregion

        #region 提示信息显示颜色
        /// <summary>
        /// Warning text is shown by default; these fields are not readonly, so the flag and colors
        /// here are only starting values.
        /// </summary>
        private bool _warningTextIsShown = true;
        /// <summary>
        /// Warning text starts red and remind text orange; both can be reassigned later.
        /// </summary>
        private Color _warningTextColor = Color.Red;
        private Color _remindTextColor = Color.Orange;
        #endregion

        #region 行首更多菜单按钮背景颜色设置
        /// <summary>
        /// Not readonly, so the brush object itself can be swapped; it starts black.
        /// </summary>
        private SolidBrush _brushMoreMenuIconBackground = new SolidBrush(Color.Black);
        #endregion

        #region 表格列表左侧标题颜色
        /// <summary>
        /// The nav tree title background color and brush both start black and are not readonly.
        /// </summary>
        private Color _navTreeTitleBackgroundColor = Color.Black;
        private SolidBrush _navTreeTitleBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Alignment Near with LineAlignment Center draws the title from the leading edge, centered
        /// vertically in its layout rectangle.
        /// </summary>
        private StringFormat _navTreeTitleTextFormat = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        #endregion

        #region 鼠标划过的列头的高亮颜色
        /// <summary>
        /// readonly fixes which brush object is used, but SolidBrush.Color can still be changed on
        /// it; it starts black.
        /// </summary>
        private readonly SolidBrush _brushStartEditingColHeaderBackground 
            = new SolidBrush(Color.Black);
        /// <summary>
        /// Starts at -1, a value no column index takes, so at first no column header counts as
        /// under the mouse.
        /// </summary>
        private int _mouseHeaderCol = -1;
        #endregion
    }
}
