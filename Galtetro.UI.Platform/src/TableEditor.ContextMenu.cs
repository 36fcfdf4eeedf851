/*
 * Builds every right-click menu of the table editor in one pass. For most commands it subscribes a
 * CommandStateQuery handler, which C1Command raises to refresh the command's enabled or checked
 * state before the item is shown, and a Click handler. It then binds one or more C1CommandLink
 * objects to the command and appends them to a menu: ctxEmpty, ctxRow, ctxColumn, ctxRange,
 * ctxCell, ctxTableHeader, ctxColHeader, ctxHeaderCell or ctxLock. A command reused in several
 * menus keeps one set of handlers and gets a separate link per menu, so it behaves the same
 * whichever menu invoked it. Commands that receive child links instead of a Click handler act as
 * submenus, and the order of Add calls is the order the items appear on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using C1.Win.C1SplitContainer;
using C1.Win.C1FlexGrid;
using C1.Win.C1Command;
using C1.Win.C1Report;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
#region 鼠标右键菜单 
        /// <summary>
        /// Every cmd, lnk, mnu and ctx field used here must already hold an instance, and _grid
        /// must be set because its FilterManager supplies the filter links. Call it once: a second
        /// call would subscribe every handler again, so each click would run its handler twice, and
        /// would append a duplicate of every entry to every menu. Handlers may be subscribed after
        /// a link to the same command has been added to a menu, because nothing is shown until this
        /// method has returned.
        /// </summary>
        private void InitializeContextMenu()
        {
            #region 鼠标右键菜单 - 空白区域
            // Blank-area menu, first group: append rows and append columns. Their handlers are
            // subscribed only here; the row and column menus reuse the same two commands through
            // the second links lnkAppendRows2 and lnkAppendColumns2 instead of subscribing again.
            cmdAppendRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAppendRows_CommandStateQuery);
            cmdAppendRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdAppendRows_Click);
            lnkAppendRows.Command = cmdAppendRows;
            ctxEmpty.CommandLinks.Add(lnkAppendRows);

            cmdAppendColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAppendColumns_CommandStateQuery);
            cmdAppendColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdAppendColumns_Click);
            lnkAppendColumns.Command = cmdAppendColumns;
            ctxEmpty.CommandLinks.Add(lnkAppendColumns);

            // cmdSumColumns gets its state query and Click handler in the column section further
            // down. Adding its link here first is fine, since the subscription is complete before
            // any menu can open, and the same handlers then serve this link, lnkSumColumns3 in the
            // row menu and lnkSumColumns in the column menu.
            lnkSumColumns2.Delimiter = true;
            lnkSumColumns2.Command = cmdSumColumns;
            ctxEmpty.CommandLinks.Add(lnkSumColumns2);

            // cmdAddFootRow's handlers and its Text are set in the row section below; this link
            // only shows that command after a separator in the blank-area menu.
            lnkAddFootRow2.Command = cmdAddFootRow;
            lnkAddFootRow2.Delimiter = true;
            ctxEmpty.CommandLinks.Add(lnkAddFootRow2);

            // This link comes from the grid's filter manager rather than from a field of this
            // class; this code only gives it a separator and places it last in the blank-area
            // menu.
            C1.Win.C1Command.C1CommandLink lnkCancelAll = _grid.FilterManager.GenLnkCancelAll();

            lnkCancelAll.Delimiter = true;
            ctxEmpty.CommandLinks.Add(lnkCancelAll);
            #endregion

            #region 鼠标右键菜单 - 常规空白区域
            cmdAutoCollect.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAutoCollect_CommandStateQuery);
            cmdAutoCollect.Click += new C1.Win.C1Command.ClickEventHandler(CmdAutoCollect_Click);
            lnkAutoCollect.Command = cmdAutoCollect;
            #endregion

            #region 鼠标右键菜单 - 表头行
            // Row-header menu, in display order: insert, append, remove, access submenus, lock and
            // unlock, the four move entries, sum, align, height, row role, the convert-to submenu
            // and the foot-row entry.
            cmdInsertRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdInsertRows_CommandStateQuery);
            cmdInsertRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdInsertRows_Click);
            lnkInsertRows.Command = cmdInsertRows;
            ctxRow.CommandLinks.Add(lnkInsertRows);

            // Same cmdAppendRows as in the blank-area menu, shown through its own link so that
            // each menu holds a distinct link object while the command and its enabled state stay
            // shared.
            lnkAppendRows2.Command = cmdAppendRows;
            ctxRow.CommandLinks.Add(lnkAppendRows2);

            cmdRemoveRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdRemoveRows_CommandStateQuery);
            cmdRemoveRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdRemoveRows_Click);
            lnkRemoveRows.Command = cmdRemoveRows;
            ctxRow.CommandLinks.Add(lnkRemoveRows);

            // mnuRowAccess is a submenu with a Popup handler, which runs each time the submenu
            // opens; only the fixed "all" entry is added to it in this method, so any other
            // per-open work belongs in MnuRowAccess_Popup.
            mnuRowAccess.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(MnuRowAccess_CommandStateQuery);
            mnuRowAccess.Popup += new EventHandler(MnuRowAccess_Popup);
            lnkRowAccess.Command = mnuRowAccess;

            ctxRow.CommandLinks.Add(lnkRowAccess);

            // cmdRowAccessAll goes into the access submenu, not into ctxRow itself.
            cmdRowAccessAll.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdRowAccessAll_CommandStateQuery);
            cmdRowAccessAll.Click += new C1.Win.C1Command.ClickEventHandler(CmdRowAccessAll_Click);
            lnkRowAccessAll.Command = cmdRowAccessAll;

            mnuRowAccess.CommandLinks.Add(lnkRowAccessAll);

            // The owner-share submenu is built like the access submenu: a state query decides
            // whether it is usable and MnuRowOwnerShare_Popup runs when it opens. Assigning the
            // link's Command before subscribing the handlers is harmless because both finish
            // before any menu is shown.
            lnkRowOwnerShare.Command = mnuRowOwnerShare;
            mnuRowOwnerShare.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(mnuRowOwnerShare_CommandStateQuery);
            mnuRowOwnerShare.Popup += new EventHandler(MnuRowOwnerShare_Popup);
            ctxRow.CommandLinks.Add(lnkRowOwnerShare);

            // Delimiter is a property of the link object, so setting it after the Add call still
            // puts a separator above "lock rows" when the menu is drawn; lock and unlock form one
            // group.
            cmdLockRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdLockRows_CommandStateQuery);
            cmdLockRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdLockRows_Click);
            lnkLockRows.Command = cmdLockRows;
            ctxRow.CommandLinks.Add(lnkLockRows);
            lnkLockRows.Delimiter = true;

            cmdUnlockRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdUnlockRows_CommandStateQuery);
            cmdUnlockRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdUnlockRows_Click);
            lnkUnlockRows.Command = cmdUnlockRows;
            ctxRow.CommandLinks.Add(lnkUnlockRows);

            // Move up and move down start a new group, followed by move-to-top and move-to-bottom.
            cmdMoveUpRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdMoveUpRows_CommandStateQuery);
            cmdMoveUpRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdMoveUpRows_Click);
            lnkMoveUpRows.Command = cmdMoveUpRows;
            ctxRow.CommandLinks.Add(lnkMoveUpRows);
            lnkMoveUpRows.Delimiter = true;

            cmdMoveDownRows.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdMoveDownRows_CommandStateQuery);
            cmdMoveDownRows.Click += new C1.Win.C1Command.ClickEventHandler(CmdMoveDownRows_Click);
            lnkMoveDownRows.Command = cmdMoveDownRows;
            ctxRow.CommandLinks.Add(lnkMoveDownRows);

            // Move-to-top and move-to-bottom subscribe only Click, so no state query from this
            // code recomputes whether they are enabled when the row menu opens.
            cmdMoveRowToTop.Click += new C1.Win.C1Command.ClickEventHandler(CmdMoveRowToTop_Click);
            lnkMoveRowToTop.Command = cmdMoveRowToTop;
            ctxRow.CommandLinks.Add(lnkMoveRowToTop);

            cmdMoveRowToBottom.Click += new C1.Win.C1Command.ClickEventHandler(CmdMoveRowToBottom_Click);
            lnkMoveRowToBottom.Command = cmdMoveRowToBottom;
            ctxRow.CommandLinks.Add(lnkMoveRowToBottom);

            lnkSumColumns3.Command = cmdSumColumns;
            lnkSumColumns3.Delimiter = true;
            ctxRow.CommandLinks.Add(lnkSumColumns3);

            // cmdAlign has a state query but no Click handler; it receives the nine alignment
            // links further down and works as a submenu. Its link is placed in the row menu before
            // those children exist, which is fine because they are added to this same cmdAlign
            // object. The range, cell, column-header and header-cell menus reuse it through
            // lnkAlign3, lnkAlign4, lnkAlign5 and lnkAlign6.
            cmdAlign.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAlign_CommandStateQuery);
            lnkAlign.Command = cmdAlign;
            ctxRow.CommandLinks.Add(lnkAlign);
            lnkAlign.Delimiter = true;

            // Row height gets its own state query and Click handler; nothing else in this method
            // reuses the command.
            cmdSetHeight.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSetHeight_CommandStateQuery);
            cmdSetHeight.Click += new C1.Win.C1Command.ClickEventHandler(CmdSetHeight_Click);
            lnkSetHeight.Command = cmdSetHeight;
            ctxRow.CommandLinks.Add(lnkSetHeight);

            // 行性质
            AddRowRoleCommand(RowRole.Normal, "常规类行");
            AddRowRoleCommand(RowRole.Sum, "合计类行");
            AddRowRoleCommand(RowRole.Title, "其中类行");
            AddRowRoleCommand(RowRole.Substract, "减项类行");
            AddRowRoleCommand(RowRole.ColumnHeader, "列头类行");
            AddRowRoleCommand(RowRole.Fixed, "固定类行");

            // The row-role link is added only after the six AddRowRoleCommand calls above, each of
            // which passes one RowRole value (Normal, Sum, Title, Substract, ColumnHeader, Fixed)
            // together with the label to show for it.
            cmdRowRole.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdRowRole_CommandStateQuery);
            lnkRowRole.Command = cmdRowRole;
            ctxRow.CommandLinks.Add(lnkRowRole);
            // 行性质

            // 转换为行性质
            lnkRowConvertTo.Command = mnuRowConvertTo;
            // The convert-to submenu is linked into the row menu before its state query is
            // subscribed and before its four children are added; all of this completes before the
            // menu can open.
            ctxRow.CommandLinks.Add(lnkRowConvertTo);
            mnuRowConvertTo.CommandStateQuery += new CommandStateQueryEventHandler(MnuRowConvertTo_CommandStateQuery);

            // Convert to title, subtitle and foot subscribe only Click handlers, while the
            // column-header conversion below also has a state query of its own.
            cmdRowConvertToTitle.Click += new ClickEventHandler(CmdRowConvertToTitle_Click);
            lnkRowConvertToTitle.Command = cmdRowConvertToTitle;
            mnuRowConvertTo.CommandLinks.Add(lnkRowConvertToTitle);

            cmdRowConvertToSubtitle.Click += new ClickEventHandler(CmdRowConvertToSubtitle_Click);
            lnkRowConvertToSubtitle.Command = cmdRowConvertToSubtitle;
            mnuRowConvertTo.CommandLinks.Add(lnkRowConvertToSubtitle);

            cmdRowConvertToColHeader.CommandStateQuery += new CommandStateQueryEventHandler(CmdRowConvertToColHeader_CommandStateQuery);
            cmdRowConvertToColHeader.Click += new ClickEventHandler(CmdRowConvertToColHeader_Click);
            lnkRowConvertToColHeader.Command = cmdRowConvertToColHeader;
            mnuRowConvertTo.CommandLinks.Add(lnkRowConvertToColHeader);

            cmdRowConvertToFoot.Click += new ClickEventHandler(CmdRowConvertToFoot_Click);
            lnkRowConvertToFoot.Command = cmdRowConvertToFoot;
            mnuRowConvertTo.CommandLinks.Add(lnkRowConvertToFoot);
            // 转换为行性质

            cmdAddFootRow.CommandStateQuery += new CommandStateQueryEventHandler(CmdAddFootRow_CommandStateQuery);
            // Setting Text in code replaces whatever text the command had before; both links to
            // this command, the one in the blank-area menu and the one in the row menu, show it
            // unless a link sets its own text.
            cmdAddFootRow.Click += new ClickEventHandler(CmdAddFootRow_Click);
            cmdAddFootRow.Text = "增加表底行";

            lnkAddFootRow.Command = cmdAddFootRow;
            lnkAddFootRow.Delimiter = true;
            ctxRow.CommandLinks.Add(lnkAddFootRow);

            // The nine alignment commands are added column by column, left then center then right,
            // each running top, middle, bottom, so the submenu lists TopLeft, MiddleLeft,
            // BottomLeft, TopCenter and so on. Each one has its own state query and Click handler.
            cmdAlignTopLeft.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignTopLeft_CommandStateQuery);
            cmdAlignTopLeft.Click += new ClickEventHandler(CmdAlignTopLeft_Click);
            lnkAlignTopLeft.Command = cmdAlignTopLeft;
            cmdAlign.CommandLinks.Add(lnkAlignTopLeft);

            // The method-group form used here subscribes exactly like the explicit new
            // CommandStateQueryEventHandler(...) form used for the neighbouring entries.
            cmdAlignMiddleLeft.CommandStateQuery += CmdAlignMiddleLeftCommandStateQuery;
            cmdAlignMiddleLeft.Click += CmdAlignMiddleLeftClick;
            lnkAlignMiddleLeft.Command = cmdAlignMiddleLeft;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleLeft);

            cmdAlignBottomLeft.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignBottomLeft_CommandStateQuery);
            cmdAlignBottomLeft.Click += new ClickEventHandler(CmdAlignBottomLeft_Click);
            lnkAlignBottomLeft.Command = cmdAlignBottomLeft;
            cmdAlign.CommandLinks.Add(lnkAlignBottomLeft);

            cmdAlignTopCenter.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignTopCenter_CommandStateQuery);
            cmdAlignTopCenter.Click += new ClickEventHandler(CmdAlignTopCenter_Click);
            lnkAlignTopCenter.Command = cmdAlignTopCenter;
            cmdAlign.CommandLinks.Add(lnkAlignTopCenter);

            cmdAlignMiddleCenter.CommandStateQuery += CmdAlignMiddleCenterCommandStateQuery;
            cmdAlignMiddleCenter.Click += CmdAlignMiddleCenterClick;
            lnkAlignMiddleCenter.Command = cmdAlignMiddleCenter;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleCenter);

            cmdAlignBottomCenter.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignBottomCenter_CommandStateQuery);
            cmdAlignBottomCenter.Click += new ClickEventHandler(CmdAlignBottomCenter_Click);
            lnkAlignBottomCenter.Command = cmdAlignBottomCenter;
            cmdAlign.CommandLinks.Add(lnkAlignBottomCenter);

            cmdAlignTopRight.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignTopRight_CommandStateQuery);
            cmdAlignTopRight.Click += new ClickEventHandler(CmdAlignTopRight_Click);
            lnkAlignTopRight.Command = cmdAlignTopRight;
            cmdAlign.CommandLinks.Add(lnkAlignTopRight);

            cmdAlignMiddleRight.CommandStateQuery += CmdAlignMiddleRightCommandStateQuery;
            cmdAlignMiddleRight.Click += CmdAlignMiddleRightClick;
            lnkAlignMiddleRight.Command = cmdAlignMiddleRight;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleRight);

            cmdAlignBottomRight.CommandStateQuery += new CommandStateQueryEventHandler(CmdAlignBottomRight_CommandStateQuery);
            cmdAlignBottomRight.Click += new ClickEventHandler(CmdAlignBottomRight_Click);
            lnkAlignBottomRight.Command = cmdAlignBottomRight;
            cmdAlign.CommandLinks.Add(lnkAlignBottomRight);

            #endregion
            #region 鼠标右键菜单 - 表体列
            // Column menu, in display order: insert, append, remove; copy columns and advanced
            // paste; copy, paste and remove column formula; access submenu, lock and unlock; hide
            // and show, freeze and unfreeze; width, auxiliary edit, comment, collect formula and
            // data type; then filter, sort, sum and subtotal groups.
            cmdInsertColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdInsertColumns_CommandStateQuery);
            cmdInsertColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdInsertColumns_Click);
            lnkInsertColumns.Command = cmdInsertColumns;
            ctxColumn.CommandLinks.Add(lnkInsertColumns);

            // Same cmdAppendColumns as in the blank-area menu, through a second link.
            lnkAppendColumns2.Command = cmdAppendColumns;
            ctxColumn.CommandLinks.Add(lnkAppendColumns2);

            cmdRemoveColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdRemoveColumns_CommandStateQuery);
            cmdRemoveColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdRemoveColumns_Click);
            lnkRemoveColumns.Command = cmdRemoveColumns;
            ctxColumn.CommandLinks.Add(lnkRemoveColumns);

            // A separator above "copy columns" starts the copy-and-paste group of the column menu.
            cmdCopyColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdCopyColumns_CommandStateQuery);
            cmdCopyColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdCopyColumns_Click);
            lnkCopyColumns.Command = cmdCopyColumns;
            lnkCopyColumns.Delimiter = true;
            ctxColumn.CommandLinks.Add(lnkCopyColumns);

            // cmdAdvancedPaste has no Click handler; it holds seven child links and works as a
            // submenu. The separator on the simple-list entry splits them into two groups:
            // distinct, filter, VLookUp and SumIf, then simple list, tree list and table list.
            cmdAdvancedPaste.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAdvancedPaste_CommandStateQuery);
            lnkAdvancedPaste.Command = cmdAdvancedPaste;
            ctxColumn.CommandLinks.Add(lnkAdvancedPaste);

            // Each advanced-paste child has its own state query, so each entry can be enabled or
            // disabled separately when the submenu opens.
            cmdPasteDistinct.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteDistinct_CommandStateQuery);
            cmdPasteDistinct.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteDistinct_Click);
            lnkPasteDistinct.Command = cmdPasteDistinct;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteDistinct);

            cmdPasteFilter.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteFilter_CommandStateQuery);
            cmdPasteFilter.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteFilter_Click);
            lnkPasteFilter.Command = cmdPasteFilter;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteFilter);

            cmdPasteVLookUp.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteVLookUp_CommandStateQuery);
            cmdPasteVLookUp.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteVLookUp_Click);
            lnkPasteVLookUp.Command = cmdPasteVLookUp;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteVLookUp);

            cmdPasteSumIf.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteSumIf_CommandStateQuery);
            cmdPasteSumIf.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteSumIf_Click);
            lnkPasteSumIf.Command = cmdPasteSumIf;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteSumIf);

            cmdPasteSimpleList.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteSimpleList_CommandStateQuery);
            cmdPasteSimpleList.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteSimpleList_Click);
            lnkPasteSimpleList.Command = cmdPasteSimpleList;
            lnkPasteSimpleList.Delimiter = true;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteSimpleList);

            cmdPasteTreeList.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteTreeList_CommandStateQuery);
            cmdPasteTreeList.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteTreeList_Click);
            lnkPasteTreeList.Command = cmdPasteTreeList;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteTreeList);

            cmdPasteTableList.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteTableList_CommandStateQuery);
            cmdPasteTableList.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteTableList_Click);
            lnkPasteTableList.Command = cmdPasteTableList;
            cmdAdvancedPaste.CommandLinks.Add(lnkPasteTableList);

            // The copy and paste images come from ContextResources and are assigned in code; the
            // same two images are given to the header-cell formula copy and paste commands further
            // down.
            cmdCopyColumnFormula.Image = Properties.ContextResources.ctxCopy;
            cmdCopyColumnFormula.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdCopyColumnFormula_CommandStateQuery);
            cmdCopyColumnFormula.Click += new C1.Win.C1Command.ClickEventHandler(CmdCopyColumnFormula_Click);
            // The separator is set before the link is bound to its command, which works because
            // both are independent properties of the same link object; it starts the
            // column-formula group.
            lnkCopyColumnFormula.Delimiter = true;

            lnkCopyColumnFormula.Command = cmdCopyColumnFormula;
            ctxColumn.CommandLinks.Add(lnkCopyColumnFormula);

            cmdPasteColumnFormula.Image = Properties.ContextResources.ctxPaste;
            cmdPasteColumnFormula.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPasteColumnFormula_CommandStateQuery);
            cmdPasteColumnFormula.Click += new C1.Win.C1Command.ClickEventHandler(CmdPasteColumnFormula_Click);
            lnkPasteColumnFormula.Command = cmdPasteColumnFormula;
            ctxColumn.CommandLinks.Add(lnkPasteColumnFormula);

            cmdRemoveColumnFormula.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdRemoveColumnFormula_CommandStateQuery);
            cmdRemoveColumnFormula.Click += new C1.Win.C1Command.ClickEventHandler(CmdRemoveColumnFormula_Click);
            lnkRemoveColumnFormula.Command = cmdRemoveColumnFormula;
            ctxColumn.CommandLinks.Add(lnkRemoveColumnFormula);

            // Allow and forbid manual input are separate commands, each with its own state query
            // and Click handler, and each bound to its own link.
            cmdAllowManualInputValue.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAllowManualInputValue_CommandStateQuery);
            cmdAllowManualInputValue.Click += new C1.Win.C1Command.ClickEventHandler(CmdAllowManualInputValue_Click);
            lnkAllowManualInputValue.Command = cmdAllowManualInputValue;

            cmdForbiddenManualInputValue.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdForbiddenManualInputValue_CommandStateQuery);
            cmdForbiddenManualInputValue.Click += new C1.Win.C1Command.ClickEventHandler(CmdForbiddenManualInputValue_Click);
            lnkForbiddenManualInputValue.Command = cmdForbiddenManualInputValue;

            // Column access mirrors the row access submenu: a state query, a Popup handler that
            // runs each time it opens, and a fixed "all" entry added to it.
            mnuColumnAccess.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(MnuColumnAccess_CommandStateQuery);
            mnuColumnAccess.Popup += new EventHandler(MnuColumnAccess_Popup);
            lnkColumnAccess.Command = mnuColumnAccess;
            ctxColumn.CommandLinks.Add(lnkColumnAccess);
            lnkColumnAccess.Delimiter = true;

            cmdColumnAccessAll.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdColumnAccessAll_CommandStateQuery);
            cmdColumnAccessAll.Click += new C1.Win.C1Command.ClickEventHandler(CmdColumnAccessAll_Click);
            lnkColumnAccessAll.Command = cmdColumnAccessAll;
            mnuColumnAccess.CommandLinks.Add(lnkColumnAccessAll);

            // Lock and unlock columns sit directly in the column menu, right after the access
            // submenu, inside the group its separator opens.
            cmdLockColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdLockColumns_CommandStateQuery);
            cmdLockColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdLockColumns_Click);
            lnkLockColumns.Command = cmdLockColumns;
            ctxColumn.CommandLinks.Add(lnkLockColumns);

            cmdUnlockColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdUnlockColumns_CommandStateQuery);
            cmdUnlockColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdUnlockColumns_Click);
            lnkUnlockColumns.Command = cmdUnlockColumns;
            ctxColumn.CommandLinks.Add(lnkUnlockColumns);

            // Hide and show columns start a new group; freeze and unfreeze follow in the same
            // group.
            cmdHideColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdHideColumns_CommandStateQuery);
            cmdHideColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdHideColumns_Click);
            lnkHideColumns.Command = cmdHideColumns;
            ctxColumn.CommandLinks.Add(lnkHideColumns);
            lnkHideColumns.Delimiter = true;

            cmdShowColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdShowColumns_CommandStateQuery);
            cmdShowColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdShowColumns_Click);
            lnkShowColumns.Command = cmdShowColumns;
            ctxColumn.CommandLinks.Add(lnkShowColumns);

            cmdFreezeColumn.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdFreezeColumn_CommandStateQuery);
            cmdFreezeColumn.Click += new C1.Win.C1Command.ClickEventHandler(CmdFreezeColumn_Click);
            lnkFreezeColumn.Command = cmdFreezeColumn;

            ctxColumn.CommandLinks.Add(lnkFreezeColumn);

            cmdUnfreezeColumn.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdUnfreezeColumn_CommandStateQuery);
            cmdUnfreezeColumn.Click += new C1.Win.C1Command.ClickEventHandler(CmdUnfreezeColumn_Click);
            lnkUnfreezeColumn.Command = cmdUnfreezeColumn;

            ctxColumn.CommandLinks.Add(lnkUnfreezeColumn);

            // The separator above column width starts the group of width, auxiliary edit, comment,
            // collect formula and data type entries.
            cmdSetColumnWidth.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSetColumnWidth_CommandStateQuery);
            cmdSetColumnWidth.Click += new C1.Win.C1Command.ClickEventHandler(CmdSetColumnWidth_Click);
            lnkSetColumnWidth.Command = cmdSetColumnWidth;
            ctxColumn.CommandLinks.Add(lnkSetColumnWidth);
            lnkSetColumnWidth.Delimiter = true;

            // cmdAuxEdit's handlers are subscribed only here; the range, cell and header-cell
            // menus show the same command through lnkAuxEdit3, lnkAuxEdit2 and lnkAuxEdit4.
            cmdAuxEdit.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdAuxEdit_CommandStateQuery);
            cmdAuxEdit.Click += new C1.Win.C1Command.ClickEventHandler(CmdAuxEdit_Click);
            lnkAuxEdit.Command = cmdAuxEdit;
            ctxColumn.CommandLinks.Add(lnkAuxEdit);


            // cmdEditComment is likewise shared with the range and cell menus through
            // lnkEditComment3 and lnkEditComment2.
            cmdEditComment.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdEditComment_CommandStateQuery);
            cmdEditComment.Click += new C1.Win.C1Command.ClickEventHandler(CmdEditComment_Click);
            lnkEditComment.Command = cmdEditComment;
            ctxColumn.CommandLinks.Add(lnkEditComment);

            // 归集公式
            cmdLedgerCollectFormulaEdit.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdLedgerCollectFormulaEdit_CommandStateQuery);
            cmdLedgerCollectFormulaEdit.Click += new C1.Win.C1Command.ClickEventHandler(CmdLedgerCollectFormulaEdit_Click);
            lnkLedgerCollectFormulaEdit.Command = cmdLedgerCollectFormulaEdit;
            ctxColumn.CommandLinks.Add(lnkLedgerCollectFormulaEdit);

            // cmdDataType has a state query but no Click handler; it gets the string entry and the
            // format menus below and works as a submenu. The range, cell and header-cell menus
            // reuse it through lnkDataType3, lnkDataType2 and lnkDataType4.
            cmdDataType.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdDataType_CommandStateQuery);
            lnkDataType.Command = cmdDataType;
            ctxColumn.CommandLinks.Add(lnkDataType);

            #region 数据类型 - 子菜单
            // The string data type is the one plain entry added straight into cmdDataType's links;
            // the numeric, date, time and boolean formats come from the helper calls that follow.
            cmdDataTypeString.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdDataTypeString_CommandStateQuery);
            cmdDataTypeString.Click += new C1.Win.C1Command.ClickEventHandler(CmdDataTypeString_Click);
            lnkDataTypeString.Command = cmdDataTypeString;

            cmdDataType.CommandLinks.Add(lnkDataTypeString);

            // Each AddCommandMenu call takes a title, an image, the setter to call and a list of
            // pairs, each pairing a sample rendering with the DataFormatType it stands for. For
            // example "1,234.56" pairs with Numeric_9_2_Sep and shows a thousands separator and
            // two decimals, while "1234.56" pairs with Numeric9_NoSep and has no separator.
            AddCommandMenu("数值格式", Properties.Resources.Numeric, SetDataFormatNumeric, 
                Tuple.Create("1234.56", DataFormatType.Numeric9_NoSep),
                Tuple.Create("1,234.56", DataFormatType.Numeric_9_2_Sep),
                Tuple.Create("$1,234.56", DataFormatType.Numeric9_Dollar2_Sep),
                Tuple.Create("￥1,234.56", DataFormatType.Numeric9_RMB2_Sep),
                Tuple.Create("123,456.78%", DataFormatType.Percent9_2_Sep)
                );

            // The date menu returned by AddCommandMenu is kept in a local so that more entries can
            // be appended to it in the next call.
            C1.Win.C1Command.C1CommandMenu mnuDate = AddCommandMenu("日期格式", Properties.Resources.Date, SetDataFormatDate,
                Tuple.Create("2017年12月31日", DataFormatType.DateTimeYYYYnMMnDDn),
                Tuple.Create("2017-12-31", DataFormatType.DateTimeYYYYdashMMdashDD),
                Tuple.Create("2017/12/31", DataFormatType.DateTimeYYYYslashMMslashDD),
                Tuple.Create("2017.12.31", DataFormatType.DateTimeYYYYdotMMdotDD));

            // The year-month formats go into the same date menu but are handled by
            // SetDataFormatDateYearMonth rather than SetDataFormatDate, so one submenu routes its
            // entries to two setters: "2017-12-31" goes to the full-date setter, "2017-12" to the
            // year-month one.
            AppendCommandMenu(mnuDate, SetDataFormatDateYearMonth,
                Tuple.Create("2017年12月", DataFormatType.DateTimeYYYYnMMn),
                Tuple.Create("2017-12", DataFormatType.DateTimeYYYYdashMM),
                Tuple.Create("2017/12", DataFormatType.DateTimeYYYYslashMM),
                Tuple.Create("2017.12", DataFormatType.DateTimeYYYYdotMM)
                );

            // The time-format menu passes null where the other three menus pass a resource image.
            AddCommandMenu("时间格式", null, SetDataFormatTime,
                Tuple.Create("10时20分30秒", DataFormatType.DateTimeHHnMMnSSn),
                Tuple.Create("10时20分", DataFormatType.DateTimeHHnMMn),
                Tuple.Create("10:20:30", DataFormatType.DateTimeHHcolonMMcolonSS),
                Tuple.Create("10:20", DataFormatType.DateTimeHHcolonMM));

            // The boolean menu offers two renderings: a checkbox and an on-off button.
            AddCommandMenu("判断格式", Properties.Resources.Boolean, SetDataFormatBoolean,
                Tuple.Create("复选框", DataFormatType.Checkbox),
                Tuple.Create("开关钮", DataFormatType.OnOffButton)
                );

            lnkAlign2.Command = cmdAlign;
            #endregion

            // The filter manager builds the filter, select and cancel-current-column links. They
            // are generated again for the cell menu further down, so each menu gets its own link
            // objects; the separator here starts the filter group.
            C1.Win.C1Command.C1CommandLink lnkFilter = _grid.FilterManager.GenLnkFilter();
            lnkFilter.Delimiter = true;
            ctxColumn.CommandLinks.Add(lnkFilter);
            ctxColumn.CommandLinks.Add(_grid.FilterManager.GenLnkSelect());
            ctxColumn.CommandLinks.Add(_grid.FilterManager.GenLnkCancelCurrentColumn());

            // Ascending and descending sort, each with its own state query, begin the sort group
            // together with the sort-rule entry.
            cmdSortAscending.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSortAscending_CommandStateQuery);
            cmdSortAscending.Click += new C1.Win.C1Command.ClickEventHandler(CmdSortAscending_Click);
            lnkSortAscending.Command = cmdSortAscending;
            lnkSortAscending.Delimiter = true;
            ctxColumn.CommandLinks.Add(lnkSortAscending);

            cmdSortDescending.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSortDescending_CommandStateQuery);
            cmdSortDescending.Click += new C1.Win.C1Command.ClickEventHandler(CmdSortDescending_Click);
            lnkSortDescending.Command = cmdSortDescending;
            ctxColumn.CommandLinks.Add(lnkSortDescending);

            // cmdSortRule is also shown in the cell menu through a link created inline there, so
            // its handlers serve both menus.
            cmdSortRule.Click += new ClickEventHandler(CmdSortRule_Click);
            cmdSortRule.CommandStateQuery += new CommandStateQueryEventHandler(CmdSortRule_CommandStateQuery);
            lnkSortRule.Command = cmdSortRule;
            ctxColumn.CommandLinks.Add(lnkSortRule);

            // This is the single subscription for cmdSumColumns, covering its links in the
            // blank-area, row and column menus.
            cmdSumColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSumColumns_CommandStateQuery);
            cmdSumColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdSumColumns_Click);
            lnkSumColumns.Command = cmdSumColumns;
            ctxColumn.CommandLinks.Add(lnkSumColumns);

            // Cancel-sum sits right after sum, in the same group.
            cmdCancelSumColumns.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdCancelSumColumns_CommandStateQuery);
            cmdCancelSumColumns.Click += new C1.Win.C1Command.ClickEventHandler(CmdCancelSumColumns_Click);
            lnkCancelSumColumns.Command = cmdCancelSumColumns;
            ctxColumn.CommandLinks.Add(lnkCancelSumColumns);

            // Subtotal and cancel subtotal form a group; subtotal table follows on its own.
            cmdSubtotal.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSubtotal_CommandStateQuery);
            cmdSubtotal.Click += new C1.Win.C1Command.ClickEventHandler(CmdSubtotal_Click);
            lnkSubtotal.Command = cmdSubtotal;
            ctxColumn.CommandLinks.Add(lnkSubtotal);

            cmdCancelSubtotal.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdCancelSubtotal_CommandStateQuery);
            cmdCancelSubtotal.Click += new C1.Win.C1Command.ClickEventHandler(CmdCancelSubtotal_Click);
            lnkCancelSubtotal.Command = cmdCancelSubtotal;
            ctxColumn.CommandLinks.Add(lnkCancelSubtotal);

            cmdSubtotalTable.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdSubtotalTable_CommandStateQuery);
            cmdSubtotalTable.Click += new C1.Win.C1Command.ClickEventHandler(CmdSubtotalTable_Click);
            lnkSubtotalTable.Command = cmdSubtotalTable;
            ctxColumn.CommandLinks.Add(lnkSubtotalTable);

            // Together with lnkFilter these separators split the end of the column menu into five
            // groups: filter, select and cancel (three entries); ascending, descending and sort
            // rule (three); sum and cancel sum (two); subtotal and cancel subtotal (two); subtotal
            // table (one). lnkSortAscending already had its separator set above, so setting it
            // again does not change the result.
            lnkSortAscending.Delimiter = true;
            lnkSumColumns.Delimiter = true;
            lnkSubtotal.Delimiter = true;
            lnkSubtotalTable.Delimiter = true;
            #endregion
            #region 鼠标右键菜单 - 区域

            // Range menu, for a selected block of cells. cmdCopy and cmdCut are subscribed here
            // and reused by the single-cell menu through lnkCopy2 and lnkCut2.
            cmdCopy.CommandStateQuery += CmdCopy_CommandStateQuery;
            cmdCopy.Click += CmdCopy_Click;
            lnkCopy.Command = cmdCopy;
            ctxRange.CommandLinks.Add(lnkCopy);

            cmdCut.CommandStateQuery += CmdCut_CommandStateQuery;
            cmdCut.Click += CmdCut_Click;
            lnkCut.Command = cmdCut;
            ctxRange.CommandLinks.Add(lnkCut);

            // cmdPaste has a state query but no Click handler; it receives the value, format and
            // formula children at the end of this section and works as a submenu, also shown in
            // the cell menu through lnkPaste2.
            cmdPaste.CommandStateQuery += new C1.Win.C1Command.CommandStateQueryEventHandler(CmdPaste_CommandStateQuery);
            lnkPaste.Command = cmdPaste;
            ctxRange.CommandLinks.Add(lnkPaste);

            // Merge, merge each horizontal run, and unmerge form one group, opened by the
            // separator set on lnkMergeCells further down.
            cmdMergeCells.CommandStateQuery += CmdMergeCells_CommandStateQuery;
            cmdMergeCells.Click += CmdMergeCells_Click;
            lnkMergeCells.Command = cmdMergeCells;
            ctxRange.CommandLinks.Add(lnkMergeCells);

            cmdMergeEveryHorizontalCells.CommandStateQuery += CmdMergeEveryHorizontalCells_CommandStateQuery;
            cmdMergeEveryHorizontalCells.Click += new ClickEventHandler(CmdMergeEveryHorizontalCells_Click);
            lnkMergeEveryHorizontalCells.Command = cmdMergeEveryHorizontalCells;
            ctxRange.CommandLinks.Add(lnkMergeEveryHorizontalCells);

            cmdUnmergeCells.CommandStateQuery += CmdUnmergeCells_CommandStateQuery;
            // The unmerge caption is set in code, replacing any text the command had before.
            cmdUnmergeCells.Text = "拆分单元格";
            cmdUnmergeCells.Click += CmdUnmergeCells_Click;
            lnkUnmergeCells.Command = cmdUnmergeCells;
            ctxRange.CommandLinks.Add(lnkUnmergeCells);

            // Lock and unlock cells are subscribed once here and reused in the cell menu through
            // lnkLockCells2 and lnkUnlockCells2.
            cmdLockCells.CommandStateQuery += CmdLockCells_CommandStateQuery;
            cmdLockCells.Click += CmdLockCells_Click;
            lnkLockCells.Command = cmdLockCells;
            ctxRange.CommandLinks.Add(lnkLockCells);

            cmdUnlockCells.CommandStateQuery += CmdUnlockCells_CommandStateQuery;
            cmdUnlockCells.Click += CmdUnlockCells_Click;
            lnkUnlockCells.Command = cmdUnlockCells;
            ctxRange.CommandLinks.Add(lnkUnlockCells);

            // Auxiliary edit, comment, data type and align are the column-section commands reused
            // here through the range menu's own links.
            lnkAuxEdit3.Command = cmdAuxEdit;
            ctxRange.CommandLinks.Add(lnkAuxEdit3);

            lnkEditComment3.Command = cmdEditComment;
            ctxRange.CommandLinks.Add(lnkEditComment3);

            lnkDataType3.Command = cmdDataType;
            ctxRange.CommandLinks.Add(lnkDataType3);

            lnkAlign3.Command = cmdAlign;
            ctxRange.CommandLinks.Add(lnkAlign3);

            // Copy fill, sequence fill and blank fill each have their own state query and Click
            // handler.
            cmdCopyFill.CommandStateQuery += CmdCopyFill_CommandStateQuery;
            cmdCopyFill.Click += CmdCopyFill_Click;
            lnkCopyFill.Command = cmdCopyFill;
            ctxRange.CommandLinks.Add(lnkCopyFill);

            cmdSequenceFill.CommandStateQuery += CmdSequenceFill_CommandStateQuery;
            cmdSequenceFill.Click += CmdSequenceFill_Click;
            lnkSequenceFill.Command = cmdSequenceFill;
            ctxRange.CommandLinks.Add(lnkSequenceFill);

            cmdBlankFill.CommandStateQuery += CmdBlankFill_CommandStateQuery;
            cmdBlankFill.Click += CmdBlankFill_Click;
            lnkBlankFill.Command = cmdBlankFill;
            ctxRange.CommandLinks.Add(lnkBlankFill);

            // cmdRemoveFormula is linked here but gets its handlers in the single-cell section,
            // where lnkRemoveFormula shows it too; one subscription serves both links.
            lnkRemoveFormula2.Command = cmdRemoveFormula;
            ctxRange.CommandLinks.Add(lnkRemoveFormula2);

            // Remove and export attachment close the range menu. Export is also put into ctxLock
            // through a link built with the C1CommandLink constructor, because that menu needs a
            // link object of its own.
            cmdRemoveAttachment.Click += new ClickEventHandler(CmdRemoveAttachment_Click);
            cmdRemoveAttachment.CommandStateQuery += new CommandStateQueryEventHandler(CmdRemoveAttachment_CommandStateQuery);
            lnkRemoveAttachment.Command = cmdRemoveAttachment;
            ctxRange.CommandLinks.Add(lnkRemoveAttachment);

            cmdExportAttachment.Click += new ClickEventHandler(CmdExportAttachment_Click);
            cmdExportAttachment.CommandStateQuery += new CommandStateQueryEventHandler(CmdExportAttachment_CommandStateQuery);
            lnkExportAttachment.Command = cmdExportAttachment;
            ctxRange.CommandLinks.Add(lnkExportAttachment);

            ctxLock.CommandLinks.Add(new C1.Win.C1Command.C1CommandLink(cmdExportAttachment));

            // These separators group the range menu as: copy, cut, paste; merge, merge horizontal,
            // unmerge; lock, unlock; auxiliary edit, comment, data type, align and the three
            // fills; remove formula, remove attachment, export attachment.
            lnkMergeCells.Delimiter = true;
            lnkLockCells.Delimiter = true;
            lnkAuxEdit3.Delimiter = true;
            lnkCollectFill.Delimiter = true;
            lnkRemoveFormula2.Delimiter = true;

            // The three paste children, value, format and formula, are added to cmdPaste's own
            // links, so they appear in the paste submenu of both the range menu and the cell menu.
            cmdPasteValue.CommandStateQuery += CmdPasteValue_CommandStateQuery;
            cmdPasteValue.Click += CmdPasteValue_Click;
            lnkPasteValue.Command = cmdPasteValue;
            cmdPaste.CommandLinks.Add(lnkPasteValue);

            cmdPasteFormat.CommandStateQuery += CmdPasteFormat_CommandStateQuery;
            cmdPasteFormat.Click += CmdPasteFormat_Click;
            lnkPasteFormat.Command = cmdPasteFormat;
            cmdPaste.CommandLinks.Add(lnkPasteFormat);

            cmdPasteFormula.CommandStateQuery += CmdPasteFormula_CommandStateQuery;
            cmdPasteFormula.Click += CmdPasteFormula_Click;
            lnkPasteFormula.Command = cmdPasteFormula;
            cmdPaste.CommandLinks.Add(lnkPasteFormula);
            #endregion

            #region 鼠标右键菜单 - 单个单元格

            // Single-cell menu. Most of its entries reuse commands already subscribed above
            // through second links, so their state queries and Click handlers are shared with the
            // range and column menus.
            lnkCopy2.Command = cmdCopy;
            ctxCell.CommandLinks.Add(lnkCopy2);

            lnkCut2.Command = cmdCut;
            ctxCell.CommandLinks.Add(lnkCut2);

            lnkPaste2.Command = cmdPaste;
            ctxCell.CommandLinks.Add(lnkPaste2);

            lnkLockCells2.Command = cmdLockCells;
            ctxCell.CommandLinks.Add(lnkLockCells2);

            lnkUnlockCells2.Command = cmdUnlockCells;
            ctxCell.CommandLinks.Add(lnkUnlockCells2);

            lnkAuxEdit2.Delimiter = true;
            lnkAuxEdit2.Command = cmdAuxEdit;
            ctxCell.CommandLinks.Add(lnkAuxEdit2);

            lnkEditComment2.Command = cmdEditComment;
            ctxCell.CommandLinks.Add(lnkEditComment2);

            lnkDataType2.Command = cmdDataType;
            ctxCell.CommandLinks.Add(lnkDataType2);

            lnkAlign4.Command = cmdAlign;
            ctxCell.CommandLinks.Add(lnkAlign4);

            // Edit formula gets its handlers and a link here.
            cmdEditFormula.CommandStateQuery += CmdEditFormula_CommandStateQuery;
            cmdEditFormula.Click += CmdEditFormula_Click;
            lnkEditFormula.Command = cmdEditFormula;

            // This is the only subscription for cmdRemoveFormula; it serves lnkRemoveFormula here
            // and lnkRemoveFormula2 in the range menu.
            cmdRemoveFormula.CommandStateQuery += CmdRemoveFormula_CommandStateQuery;
            cmdRemoveFormula.Click += CmdRemoveFormula_Click;
            lnkRemoveFormula.Command = cmdRemoveFormula;
            ctxCell.CommandLinks.Add(lnkRemoveFormula);

            // A fresh set of filter links for the cell menu, separate from the column menu's set,
            // with a separator above the filter entry.
            C1.Win.C1Command.C1CommandLink lnkFilter2 = _grid.FilterManager.GenLnkFilter();
            lnkFilter2.Delimiter = true;
            ctxCell.CommandLinks.Add(lnkFilter2);
            ctxCell.CommandLinks.Add(_grid.FilterManager.GenLnkSelect());
            ctxCell.CommandLinks.Add(_grid.FilterManager.GenLnkCancelCurrentColumn());
            // This link is created inline with its separator already set, which places the sort
            // rule in its own group after the filter entries.
            ctxCell.CommandLinks.Add(new C1.Win.C1Command.C1CommandLink { Command = cmdSortRule, Delimiter = true });

            // Collect fill gets its handlers and a link here, while cell collect is added to the
            // cell menu after a separator.
            cmdCollectFill.CommandStateQuery += CmdCollectFill_CommandStateQuery;
            cmdCollectFill.Click += new ClickEventHandler(CmdCollectFill_Click);
            lnkCollectFill.Command = cmdCollectFill;

            cmdCellCollect.CommandStateQuery += CmdCellCollect_CommandStateQuery;
            cmdCellCollect.Click += new ClickEventHandler(CmdCellCollect_Click);
            lnkCellCollect.Command = cmdCellCollect;
            lnkCellCollect.Delimiter = true;
            ctxCell.CommandLinks.Add(lnkCellCollect);

            // Add attachment ends the cell menu in a group of its own.
            cmdAddAttachment.Click += new ClickEventHandler(CmdAddAttachment_Click);
            cmdAddAttachment.CommandStateQuery += new CommandStateQueryEventHandler(CmdAddAttachment_CommandStateQuery);
            lnkAddAttachment.Command = cmdAddAttachment;
            lnkAddAttachment.Delimiter = true;

            ctxCell.CommandLinks.Add(lnkAddAttachment);

            // The resulting cell-menu groups are: copy, cut, paste; lock, unlock; auxiliary edit,
            // comment, data type, align; remove formula; filter, select, cancel; sort rule; cell
            // collect; add attachment. Setting Delimiter again on links that already had it has no
            // further effect.
            lnkLockCells2.Delimiter = true;
            lnkEditFormula.Delimiter = true;
            lnkRemoveFormula.Delimiter = true;
            lnkFilter2.Delimiter = true;
            lnkCollectFill.Delimiter = true;
            #endregion
            #region 表头右键菜单
            // Table-header menu: the custom and the fixed column caption commands, each with its
            // own state query.
            cmdCustomColumnCaption.CommandStateQuery += CmdCustomColumnCaption_CommandStateQuery;
            cmdCustomColumnCaption.Click += CmdCustomColumnCaption_Click;
            lnkCustomColumnCaption.Command = cmdCustomColumnCaption;
            ctxTableHeader.CommandLinks.Add(lnkCustomColumnCaption);

            cmdFixedColumnCaption.CommandStateQuery += CmdFixedColumnCaption_CommandStateQuery;
            cmdFixedColumnCaption.Click += CmdFixedColumnCaption_Click;
            lnkFixedColumnCaption.Command = cmdFixedColumnCaption;
            ctxTableHeader.CommandLinks.Add(lnkFixedColumnCaption);

            // Column-header menu: the shared align submenu followed by remove column-header
            // formula, which subscribes only a Click handler.
            lnkAlign5.Command = cmdAlign;
            ctxColHeader.CommandLinks.Add(lnkAlign5);

            cmdRemoveColHeaderFormula.Click      += CmdRemoveColHeaderFormula_Click;
            lnkRemoveColHeaderFormula.Command     = cmdRemoveColHeaderFormula;
            ctxColHeader.CommandLinks.Add(lnkRemoveColHeaderFormula);

            // Header-cell menu starts with copy, paste and remove formula; copy and paste reuse
            // the same images as the column-formula commands.
            cmdCopyHeaderCellFormula.Image = Properties.ContextResources.ctxCopy;
            cmdCopyHeaderCellFormula.CommandStateQuery += CmdCopyHeaderCellFormula_CommandStateQuery;
            cmdCopyHeaderCellFormula.Click += CmdCopyHeaderCellFormula_Click;
            lnkCopyHeaderCellFormula.Command = cmdCopyHeaderCellFormula;
            ctxHeaderCell.CommandLinks.Add(lnkCopyHeaderCellFormula);

            cmdPasteHeaderCellFormula.Image = Properties.ContextResources.ctxPaste;
            cmdPasteHeaderCellFormula.CommandStateQuery += CmdPasteHeaderCellFormula_CommandStateQuery;
            cmdPasteHeaderCellFormula.Click += CmdPasteHeaderCellFormula_Click;
            lnkPasteHeaderCellFormula.Command = cmdPasteHeaderCellFormula;
            ctxHeaderCell.CommandLinks.Add(lnkPasteHeaderCellFormula);

            cmdRemoveHeaderCellFormula.Click      += CmdRemoveHeaderCellFormula_Click;
            cmdRemoveHeaderCellFormula.CommandStateQuery += CmdRemoveHeaderCellFormula_CommandStateQuery;
            lnkRemoveHeaderCellFormula.Command    = cmdRemoveHeaderCellFormula;
            ctxHeaderCell.CommandLinks.Add(lnkRemoveHeaderCellFormula);

            // Auxiliary edit, data type and align are the shared commands again, shown in the
            // header-cell menu after a separator.
            lnkAuxEdit4.Delimiter  = true;
            lnkAuxEdit4.Command    = cmdAuxEdit;
            ctxHeaderCell.CommandLinks.Add(lnkAuxEdit4);

            lnkDataType4.Command = cmdDataType;
            ctxHeaderCell.CommandLinks.Add(lnkDataType4);

            lnkAlign6.Command = cmdAlign;
            ctxHeaderCell.CommandLinks.Add(lnkAlign6);

            // cmdSortAscending2 and cmdSortDescending2 are commands separate from the column-menu
            // sort commands and subscribe only Click handlers, so this code attaches no state
            // query to them.
            cmdSortAscending2.Click += CmdSortAscending2_Click;
            lnkSortAscending2.Delimiter = true;
            lnkSortAscending2.Command = cmdSortAscending2;
            ctxHeaderCell.CommandLinks.Add(lnkSortAscending2);

            cmdSortDescending2.Click += CmdSortDescending2_Click;
            lnkSortDescending2.Command = cmdSortDescending2;
            ctxHeaderCell.CommandLinks.Add(lnkSortDescending2);

            // Summing header cells is the last group of the header-cell menu and also subscribes
            // only a Click handler.
            cmdSumHeaderCells.Click += CmdSumHeaderCells_Click;
            lnkSumHeaderCells.Delimiter = true;
            lnkSumHeaderCells.Command = cmdSumHeaderCells;
            ctxHeaderCell.CommandLinks.Add(lnkSumHeaderCells);
            #endregion
        }
#endregion
    }
}
