using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using C1.Win.C1SplitContainer;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.TableFilter;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor
    {
        /// <summary>
        /// Builds the editor's view: the tool bar at the right, the validation editor at the
        /// bottom and, in the middle, the title editor, the grid and the foot editor (DoLayout
        /// stacks them); the navigation tree the main window shows beside it; the editors and
        /// drop-downs that work on the grid; the context menus; and the grid's events.
        /// </summary>
        private void Initialize(MainForm owner)
        {
            _grid = new C1FlexGridEx
            {
                AllowMerging = AllowMergingEnum.Custom,
                AllowSorting = AllowSortingEnum.None,
                AllowResizing = AllowResizingEnum.Both,
                DrawMode = DrawModeEnum.OwnerDraw,
                ScrollBars = ScrollBars.Both,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
            };
            _grid.Rows.Count = 1;
            _grid.Rows.Fixed = 1;
            _grid.Cols.Count = 1;
            _grid.Cols.Fixed = 1;
            _grid.Cols[0].Width = MIN_ROW_NUMBER_COL_WIDTH;
            gridDecorator = new FlexGridDecorator(_grid);
            _tableFilterContext = new TableFilterContext(_grid);

            // The foot editor subscribes to the validation editor, so that one comes first.
            ValidationEditor = new ValidationEditor { Dock = DockStyle.Fill };
            TitleEditor = new TableTitleEditor();
            FootEditor = new TableFootEditor(this);
            AuxEditor = new AuxEditor();
            LedgerCollectFormulaEditor = new LedgerCollectFormulaEditor();
            ListDropDown = new ListDropDown(_grid);
            InputListDropDown = new InputListDropDown(_grid);
            TableNavGrid = new TableNavGrid(_grid);

            // The last panel of a split container takes the room the others leave.
            pnlGrid = new C1SplitterPanel { Dock = PanelDockStyle.Top, Resizable = false };
            pnlGrid.Controls.Add(TitleEditor.View);
            // A title edit marks the table's title changed and lays the editor out again; starting one
            // ends the foot's or the column headers' edit.
            TitleEditor.Changed += (s, e) =>
            {
                Table.TagTitleDirty();
                DoLayout();
            };
            TitleEditor.BeganEditing += (s, e) =>
            {
                if (FootEditor.IsEditing)
                    FootEditor.LeaveEdit();
                else if (_isEditingHeaders)
                    EndEditColHeaders();
            };
            pnlGrid.Controls.Add(_grid);
            pnlGrid.Controls.Add(FootEditor.View);
            pnlGrid.Resize += (s, e) => { if (Table != null) DoLayout(); };
            pnlToolbar = new C1SplitterPanel { Dock = PanelDockStyle.Right, Width = 80, Resizable = false };
            ToolBar.Horizontal = false;
            ToolBar.Dock = DockStyle.Fill;
            pnlToolbar.Controls.Add(ToolBar);
            MainForm.ImageProcess.Register(ToolBar);
            pnlValidation = new C1SplitterPanel { Dock = PanelDockStyle.Bottom, Height = 150 };
            pnlValidation.Controls.Add(ValidationEditor);
            View = new C1SplitContainer { Dock = DockStyle.Fill };
            View.Panels.Add(pnlToolbar);
            View.Panels.Add(pnlValidation);
            View.Panels.Add(pnlGrid);

            _navTreeTitlePanel = new C1SplitterPanel { Dock = PanelDockStyle.Top, Height = 30, Resizable = false };
            _navTreeTitlePanel.Paint += (s, e) =>
            {
                if (_navTreeTitlePanelBackgroundBrush != null)
                    e.Graphics.FillRectangle(_navTreeTitlePanelBackgroundBrush, _navTreeTitlePanel.ClientRectangle);
                var textRect = Rectangle.Inflate(_navTreeTitlePanel.ClientRectangle, -8, 0);
                e.Graphics.DrawString("表格导航", _navTreeTitlePanel.Font, Brushes.White, textRect, _navTreeTitleTextFormat);
            };
            _navTreeGridPanel = new C1SplitterPanel { Dock = PanelDockStyle.Top };
            _navTreeGridPanel.Controls.Add(TableNavGrid.View);
            _navTreeContainer = new C1SplitContainer();
            _navTreeContainer.Panels.Add(_navTreeTitlePanel);
            _navTreeContainer.Panels.Add(_navTreeGridPanel);

            InitializeContextMenu();
            InitializeToolBar();

            _grid.KeyDown += _grid_KeyDown;
            _grid.MouseClick += _grid_MouseClick;
            // A grid sized to its rows (a table with a foot) leaves the panel's blank area under and
            // beside it, which takes the grid's menus as the grid's own blank area does.
            pnlGrid.MouseClick += (s, e) => MouseClick_ContextMenu(new MouseEventArgs(e.Button, e.Clicks, e.X - _grid.Left, e.Y - _grid.Top, e.Delta));
            _grid.MouseDoubleClick += _grid_MouseDoubleClick;
            _grid.MouseDown += _grid_MouseDown;
            _grid.MouseMove += _grid_MouseMove;
            _grid.MouseUp += _grid_MouseUp;
            _grid.BeforeMouseDown += _grid_BeforeMouseDown;
            _grid.Enter += _grid_Enter;
            _grid.Leave += _grid_Leave;
            _grid.LostFocus += _grid_LostFocus;
            _grid.Paint += _grid_Paint;
            _grid.PaintBackground += _grid_PaintBackground;
            _grid.OwnerDrawCell += _grid_OwnerDrawCell;
            _grid.BeforeEdit += _grid_BeforeEdit;
            _grid.AfterEdit += _grid_AfterEdit;
            _grid.BeforeSelChange += _grid_BeforeSelChange;
            _grid.AfterSelChange += _grid_AfterSelChange;
            _grid.BeforeResizeRow += _grid_BeforeResizeRow;
            _grid.AfterResizeRow += _grid_AfterResizeRow;
            _grid.BeforeResizeColumn += _grid_BeforeResizeColumn;
            _grid.AfterResizeColumn += _grid_AfterResizeColumn;
            _grid.BeforeAutosizeRow += _grid_BeforeAutosizeRow;
            _grid.BeforeAutosizeColumn += _grid_BeforeAutosizeColumn;
            _grid.BodyOwnerDrawCell += _grid_BodyOwnerDrawCell;
            _grid.BodyBeforeEdit += _grid_BodyBeforeEdit;
            _grid.BodySetupEditor += _grid_BodySetupEditor;
            _grid.BodyStartEdit += _grid_BodyStartEdit;
            _grid.BodyValidateEdit += _grid_BodyValidateEdit;
            _grid.BodyAfterEdit += _grid_BodyAfterEdit;
            _grid.BodyAfterRowColChange += _grid_BodyAfterRowColChange;
            _grid.BodyAfterScroll += _grid_BodyAfterScroll;
            _grid.BodySelectionChanged += _grid_BodySelectionChanged;
            // The status bar's summary also follows the rows a filter leaves (and a changed value,
            // Table_CommandsExecuted); the layout follows those rows too, as after
            // FilterManager.Execute in PopulateTable.
            _grid.FilterManager.Executed += (s, e) => { DoLayout(); BodySelectionChanged_Stats(); };

            _timerFormulaHighlight.Tick += _timerFormulaHighlight_Tick;
            _timerWarningHighlight.Tick += _timerWarningHighlight_Tick;
            // The warning cells blink for as long as the editor lives; the tick does nothing while
            // there is nothing to flash.
            _timerWarningHighlight.Start();
        }

        /// <summary>
        /// The tool bar beside the table: navigation, linked tables, calculation and validation,
        /// ledger fill, signatures, lock and export.
        /// </summary>
        private void InitializeToolBar()
        {
            cmdBack.Click += CmdBack_Click;
            lnkBack.Command = cmdBack;
            cmdForward.Click += CmdForward_Click;
            lnkForward.Command = cmdForward;

            cmdToolbarTables.Text = "关联表格";
            cmdToolbarTables.Image = Galtetro.UI.Platform.Properties.Resources.TreeTable;
            cmdToolbarTables.Click += CmdToolbarTables_Click;
            lnkToolbarTables.Command = cmdToolbarTables;
            lnkToolbarTables.Delimiter = true;

            cmdCalculateTable2.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxCalculateTable;
            cmdCalculateTable2.Click += CmdCalculateTable2_Click;
            cmdCalculateTable2.CommandStateQuery += CmdCalculateTable2_CommandStateQuery;
            lnkCalculateTable3.Command = cmdCalculateTable2;
            lnkCalculateTable3.Delimiter = true;
            var cmdCalculateAllTables = new C1Command { Text = "计算所有表格", Image = Galtetro.UI.Platform.Properties.Resources.CalculateAllTables };
            cmdCalculateAllTables.Click += async (s, e) => await CalculateAllTables();
            cmdValidateTable2.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxValidateTable;
            cmdValidateTable2.Click += CmdValidateTable2_Click;
            cmdValidateTable2.CommandStateQuery += CmdValidateTable2_CommandStateQuery;
            lnkValidateTable3.Command = cmdValidateTable2;

            cmdCollectFill2.Image = Galtetro.UI.Platform.Properties.ContextResources.CollectFill;
            cmdCollectFill2.Click += CmdCollectFill_Click;
            cmdCollectFill2.CommandStateQuery += CmdCollectFill2_CommandStateQuery;
            lnkCollectFill2.Command = cmdCollectFill2;

            cmdMakerSign.Click += CmdMakerSign_Click;
            cmdMakerSign.CommandStateQuery += CmdMakerSign_CommandStateQuery;
            lnkMakerSign.Command = cmdMakerSign;
            lnkMakerSign.Delimiter = true;
            cmdCheckerSign.Click += CmdCheckerSign_Click;
            cmdCheckerSign.CommandStateQuery += CmdCheckerSign_CommandStateQuery;
            lnkCheckerSign.Command = cmdCheckerSign;

            cmdLockTable.Click += CmdLockTable_Click;
            cmdLockTable.CommandStateQuery += CmdLockTable_CommandStateQuery;
            lnkLockTable.Command = cmdLockTable;
            lnkLockTable.Delimiter = true;
            cmdExportTable.Click += CmdExportTable_Click;
            cmdExportTable.CommandStateQuery += CmdExportTable_CommandStateQuery;
            lnkExportTable.Command = cmdExportTable;

            cmdHideToolbar.Text = "隐藏工具栏";
            cmdHideToolbar.Click += (s, e) => HideToolbar();
            lnkHideToolbar.Command = cmdHideToolbar;
            lnkHideToolbar.Delimiter = true;
            // The blank-area menu brings the hidden tool bar back.
            var cmdShowToolbar = new C1Command { Text = "显示工具栏", Image = Galtetro.UI.Platform.Properties.Resources.ShowSideToolbar16 };
            cmdShowToolbar.Click += (s, e) => ShowToolbar();
            cmdShowToolbar.CommandStateQuery += (s, e) => e.Visible = !pnlToolbar.Visible;
            ctxEmpty.CommandLinks.Add(new C1CommandLink(cmdShowToolbar) { Delimiter = true });

            ToolBar.CommandLinks.AddRange(new[]
            {
                lnkBack, lnkForward, lnkToolbarTables, lnkCalculateTable3, new C1CommandLink(cmdCalculateAllTables), lnkValidateTable3, lnkCollectFill2,
                lnkMakerSign, lnkCheckerSign, lnkLockTable, lnkExportTable, lnkHideToolbar
            });

            // The blank-area menu also offers calculating and validating the table.
            cmdCalculateTable.Click += CmdCalculateTable_Click;
            cmdCalculateTable.CommandStateQuery += CmdCalculateTable_CommandStateQuery;
            cmdValidateTable.Click += CmdValidateTable_Click;
            cmdValidateTable.CommandStateQuery += CmdValidateTable_CommandStateQuery;
            ctxEmpty.CommandLinks.Add(new C1CommandLink(cmdCalculateTable) { Delimiter = true });
            ctxEmpty.CommandLinks.Add(new C1CommandLink(cmdValidateTable));
        }
    }
}
