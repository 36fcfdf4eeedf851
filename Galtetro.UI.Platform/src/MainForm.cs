using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using C1.C1Excel;
using C1.Win.C1Ribbon;
using C1.Win.C1SplitContainer;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.HierarchyTree;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's controller: owns the window (View), the ribbon of the current edition,
    /// the view state that the ribbon follows, the project tree and the opened project.
    /// </summary>
    public partial class MainForm
    {
        private readonly List<TreeNodeBase> _history = new List<TreeNodeBase>();
        private int _historyIndex = -1;
        private int _navPanelVisibleSuspended;
        private bool _navPanelVisibleAfterResume;

        public MainForm()
        {
            View = new C1RibbonForm
            {
                Text = "Galtetro",
                Size = new Size(1280, 800),
                StartPosition = FormStartPosition.CenterScreen
            };
            CurrentEdition = new AppEditionGeneral();
            MainPanel = new Panel { Dock = DockStyle.Fill };
            NavigationPanel = new Panel { Dock = DockStyle.Left, Width = 220, Visible = false };
            ProjectHierarchy = new ProjectHierarchy { Dock = DockStyle.Fill };
            ProjectHierarchy.NodeOpening += (s, node) => OpenNode(node);
            ProjectHierarchyTreePandel = new Panel { Dock = DockStyle.Left, Width = 260 };
            ProjectHierarchyTreePandel.Controls.Add(ProjectHierarchy);
            View.Controls.Add(MainPanel);
            StatusBar = new MainFormStatusBar();
            View.Controls.Add(StatusBar);
            View.Controls.Add(NavigationPanel);
            View.Controls.Add(new Splitter { Dock = DockStyle.Left });
            View.Controls.Add(ProjectHierarchyTreePandel);
            View.Controls.Add(CurrentEdition.Ribbon);
            View.FormClosing += (s, e) => { LeaveChartView(); CurrentProject?.Save(); };
            // The advanced tab reads the edition through Program.MainForm on this first change.
            Program.MainForm = this;
            SwitchStateTo(MainFormView.None);
        }

        public Project CurrentProject { get; private set; }

        public ProjectHierarchy ProjectHierarchy { get; }

        public Panel ProjectHierarchyTreePandel { get; }

        public Panel MainPanel { get; }

        /// <summary>
        /// The panel beside the table that holds the table's navigation tree.
        /// </summary>
        public Panel NavigationPanel { get; }

        /// <summary>
        /// The table opened last from the tree.
        /// </summary>
        public Table CurrentTable { get; private set; }

        /// <summary>
        /// Opens the project with the id, or stays on it when it is the current one; null (after
        /// saying why) when it is not on this machine or cannot be read.
        /// </summary>
        public Task<Project> OpenOrSwitchToProject(Id64 projectId)
        {
            if (CurrentProject != null && CurrentProject.Id == projectId)
                return Task.FromResult(CurrentProject);
            var project = Project.Open(projectId);
            if (project.IsCorrupted || !project.IsLoaded)
            {
                MessageBox.Show(View, project.IsCorrupted ? "项目文件已损坏，无法打开。" : "项目不在本机。", "打开项目");
                return Task.FromResult<Project>(null);
            }
            CurrentProject = Project.Current = project;
            CurrentTable = null;
            _history.Clear();
            _historyIndex = -1;
            View.Text = "Galtetro - " + project.Name;
            ProjectHierarchy.ShowProject(project);
            return Task.FromResult(project);
        }

        /// <summary>
        /// Opens the table of the node selected in the project tree.
        /// </summary>
        public void OpenTable()
        {
            var node = ProjectHierarchy._currentGroup?.SelectedNode as TreeTableNode;
            if (node != null)
                OpenNode(node);
        }

        private void OpenNode(TreeNodeBase node)
        {
            var tableNode = node as TreeTableNode;
            if (tableNode == null && !(node is TreeChartNode))
                return;
            if (!node.HasReadPermission())
            {
                MessageBox.Show(View, node.GetDontHavePermissionString(), tableNode == null ? "打开图表" : "打开表格");
                return;
            }
            LeaveChartView();
            CurrentTable?.Save();
            if (tableNode == null)
            {
                ShowChartInEditor((TreeChartNode)node);
                return;
            }
            var table = tableNode.Table.LoadAndReturn();
            if (!table.LocalExists || table.IsCorrupted)
            {
                MessageBox.Show(View, table.IsCorrupted ? "表格文件已损坏，无法打开。" : "表格不在本机。", "打开表格");
                return;
            }
            if (_historyIndex < 0 || _history[_historyIndex] != node)
            {
                _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                _history.Add(node);
                _historyIndex = _history.Count - 1;
            }
            CurrentTable = table;
            // A node set to ticket mode, or a table with a ticket, opens in the ticket input view
            // where the organisation's level offers tickets.
            bool ticketView = table.Ticket.IsCurrentLevelSupported() && (_ticketModeNodes.Contains(node) || !table.Ticket.IsEmpty());
            SwitchStateTo(_tableView = ticketView ? MainFormView.TicketInput : MainFormView.Table);
            ShowTableInEditor(table);
            TicketInputEditor.ShowTicketView(ticketView ? table : null);
        }

        /// <summary>
        /// Shows the opened table in the table editor in the main panel.
        /// </summary>
        partial void ShowTableInEditor(Table table);

        /// <summary>
        /// Shows the chart dashboard of the node in the chart editor in the main panel.
        /// </summary>
        partial void ShowChartInEditor(TreeChartNode node);

        /// <summary>
        /// Keeps the state of the dashboard shown, if one is, and saves its changes.
        /// </summary>
        partial void LeaveChartView();

        /// <summary>
        /// The nodes whose table opens in ticket (form) mode rather than as a table.
        /// </summary>
        private readonly HashSet<TreeNodeBase> _ticketModeNodes = new HashSet<TreeNodeBase>();

        /// <summary>
        /// The view the current table is open in; ending an edit in it (title, foot, formula)
        /// switches to the table view, which is this one.
        /// </summary>
        private MainFormView _tableView = MainFormView.Table;

        public void SetOpenModeToTableMode(TreeNodeBase node)
        {
            _ticketModeNodes.Remove(node);
        }

        public void SetOpenModeToTicketMode(TreeNodeBase node)
        {
            _ticketModeNodes.Add(node);
        }

        public MainFormStatusBar StatusBar { get; }

        /// <summary>
        /// The summary of the selected cells in the status bar.
        /// </summary>
        public SelectionStatsPanel SelectionStats
        {
            get { return StatusBar.SelectionStats; }
        }

        /// <summary>
        /// Whether tooltips show the cells' comments and validation results.
        /// </summary>
        public bool ShowHelperTooltip { get; set; } = true;

        /// <summary>
        /// Set while every table of the project is recalculated.
        /// </summary>
        public bool IsInCalculatingAllTable { get; set; }

        /// <summary>
        /// Set while the project is synced with the server; the server is not rebuilt here, so
        /// nothing sets it.
        /// </summary>
        public bool IsInSyncingProject { get; set; }

        public bool IsInEditingFormula()
        {
            return State.ViewKind == MainFormView.EditingFormula;
        }

        /// <summary>
        /// A screen point in the coordinates of the main panel.
        /// </summary>
        public Point PnlMainRelativePosition(Point screenPoint)
        {
            return MainPanel.PointToClient(screenPoint);
        }

        /// <summary>
        /// Saves the current table as an Excel workbook: the column captions, then the rows' display
        /// values, with the column widths.
        /// </summary>
        public void ExportExcelDialog()
        {
            var table = CurrentTable;
            if (table == null)
                return;
            using (var dialog = new SaveFileDialog { Title = "导出表格", Filter = "Excel 工作簿 (*.xlsx)|*.xlsx", FileName = table.TreeNode.Name + ".xlsx" })
            {
                if (dialog.ShowDialog(View) != DialogResult.OK)
                    return;
                var book = new C1XLBook();
                var sheet = book.Sheets[0];
                sheet.Name = table.TreeNode.Name;
                foreach (var column in table.Columns)
                {
                    sheet[0, column.Index].Value = column.CaptionDisplay;
                    sheet.Columns[column.Index].Width = C1XLBook.PixelsToTwips(column.Width);
                    sheet.Columns[column.Index].Visible = column.Visible;
                }
                foreach (var row in table.Rows)
                {
                    foreach (var cell in row.GetCells())
                        sheet[row.Index + 1, cell.Column.Index].Value = cell.GetDisplayValue();
                }
                try
                {
                    book.Save(dialog.FileName, FileFormat.OpenXml);
                }
                catch (System.IO.IOException ex)
                {
                    MessageBox.Show(View, ex.Message, "导出表格");
                }
            }
        }

        /// <summary>
        /// The clipboard's text, to be pasted into the table at the body cell (row, col). It may be
        /// called from a worker thread, and the clipboard is read on the window's thread.
        /// </summary>
        public string GetFromClipboard(Table table, int row, int col)
        {
            return (string)View.Invoke(new System.Func<string>(() => Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty));
        }

        /// <summary>
        /// Fills the table's collect cells from the project's ledger. Ledgers come from the
        /// server, which is not rebuilt here, so there is none to fill from.
        /// </summary>
        public Task AutoImport()
        {
            MessageBox.Show(View, "当前项目没有可采集的账套。", "采账填充");
            return Task.FromResult(0);
        }

        /// <summary>
        /// Sets up collecting the current cell from the project's ledger; see AutoImport.
        /// </summary>
        public void CellCollectSet()
        {
            MessageBox.Show(View, "当前项目没有可采集的账套。", "单元格采账设置");
        }

        /// <summary>
        /// Sets up collecting the current table's columns from the project's ledger; see AutoImport.
        /// </summary>
        public Task TableCollectSet()
        {
            MessageBox.Show(View, "当前项目没有可采集的账套。", "列对应采账设置");
            return Task.FromResult(0);
        }

        public void Back()
        {
            if (_historyIndex <= 0)
                return;
            _historyIndex--;
            ProjectHierarchy.FindAndSelectNode(_history[_historyIndex]);
            OpenNode(_history[_historyIndex]);
        }

        public void Forward()
        {
            if (_historyIndex >= _history.Count - 1)
                return;
            _historyIndex++;
            ProjectHierarchy.FindAndSelectNode(_history[_historyIndex]);
            OpenNode(_history[_historyIndex]);
        }

        public void ShowNavigationPanel()
        {
            SetNavigationPanelVisible(true);
        }

        public void HideNavigationPanel()
        {
            SetNavigationPanelVisible(false);
        }

        private void SetNavigationPanelVisible(bool visible)
        {
            if (_navPanelVisibleSuspended > 0)
                _navPanelVisibleAfterResume = visible;
            else
                NavigationPanel.Visible = visible;
        }

        public void BindControlToNavigationPanel(C1SplitContainer control)
        {
            if (control.Parent == NavigationPanel)
                return;
            control.Dock = DockStyle.Fill;
            NavigationPanel.Controls.Add(control);
        }

        public void SuspendNavPanelDrawing()
        {
            NavigationPanel.SuspendLayout();
        }

        public void ResumeNavPanelDrawing()
        {
            NavigationPanel.ResumeLayout();
        }

        /// <summary>
        /// Hides the navigation panel while a long load runs; the last resume shows it again if
        /// it was shown, or was asked to show meanwhile.
        /// </summary>
        public void SuspendNavPanelVisible()
        {
            if (_navPanelVisibleSuspended++ == 0)
            {
                _navPanelVisibleAfterResume = NavigationPanel.Visible;
                NavigationPanel.Visible = false;
            }
        }

        public void ResumeNavPanelVisible()
        {
            if (_navPanelVisibleSuspended > 0 && --_navPanelVisibleSuspended == 0)
                NavigationPanel.Visible = _navPanelVisibleAfterResume;
        }

        public void SuspendMainPanelDrawing()
        {
            MainPanel.SuspendLayout();
        }

        public void ResumeMainPanelDrawing()
        {
            MainPanel.ResumeLayout();
        }

        public C1RibbonForm View { get; }

        public AppEdition CurrentEdition { get; }

        public AppState State { get; private set; }

        /// <summary>
        /// Changes the view; every tab, group and command of the ribbon follows it.
        /// </summary>
        public void SwitchStateTo(MainFormView view)
        {
            State = new AppState(view == MainFormView.Table ? _tableView : view);
            CurrentEdition.OnAppStateChanged(State);
        }

        // The table commands below hand on to the table editor where it has the command.
        public void Undo()
        {
            TableEditorUndo();
        }

        public void Redo()
        {
            TableEditorRedo();
        }

        partial void TableEditorUndo();

        partial void TableEditorRedo();

        public void Test()
        {
        }

        /// <summary>
        /// Runs the checks of every table of the project, then shows the current table's.
        /// </summary>
        public Task ValidateAll()
        {
            if (CurrentProject != null)
            {
                foreach (var node in CurrentProject.GetAllTableNodes())
                    TableValidationResults[node] = node.Table.LoadAndReturn().Validate();
            }
            _tableEditor?._grid.Invalidate();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs the current table's checks; the editor colours the checked cells.
        /// </summary>
        public void ValidateCurrentTable()
        {
            if (CurrentTable == null)
                return;
            TableValidationResults[CurrentTable.TreeNode] = CurrentTable.Validate();
            _tableEditor?._grid.Invalidate();
        }

        public void PreviousError()
        {
            SelectError(-1);
        }

        public void NextError()
        {
            SelectError(1);
        }

        // 选中当前单元格之前（step 为 -1）或之后的下一个未通过检查的单元格，到头时绕回。
        private void SelectError(int step)
        {
            TableValidationInfo info;
            if (_tableEditor?.Table == null || !TableValidationResults.TryGetValue(_tableEditor.Table.TreeNode, out info))
                return;
            var failed = info.Cells.Where(t => !t.Item2.Passed).Select(t => t.Item1).Distinct()
                .OrderBy(c => c.Row.Index).ThenBy(c => c.Column.Index).ToList();
            if (failed.Count == 0)
                return;
            var grid = _tableEditor._grid;
            int current = failed.FindIndex(c => c.Row.Index == grid.BodyRow && c.Column.Index == grid.BodyCol);
            int next = current < 0 ? (step > 0 ? 0 : failed.Count - 1) : (current + step + failed.Count) % failed.Count;
            _tableEditor.Select(failed[next].Row.Index, failed[next].Column.Index);
        }

        // 标题、表尾的行高命令交给正在编辑的标题或表尾。
        public void TitleIncreaseRowHeight()
        {
            if (State.ViewKind == MainFormView.EditingFoot)
                TableEditor.FootEditor.IncreaseRowHeight();
            else if (State.ViewKind == MainFormView.EditingTitle)
                TableEditor.TitleEditor.IncreaseRowHeight();
        }

        public void TitleDecreaseRowHeight()
        {
            if (State.ViewKind == MainFormView.EditingFoot)
                TableEditor.FootEditor.DecreaseRowHeight();
            else if (State.ViewKind == MainFormView.EditingTitle)
                TableEditor.TitleEditor.DecreaseRowHeight();
        }

        public void TitleUnifyRowHeight()
        {
            if (State.ViewKind == MainFormView.EditingFoot)
                TableEditor.FootEditor.UnifyRowHeight();
            else if (State.ViewKind == MainFormView.EditingTitle)
                TableEditor.TitleEditor.UnifyRowHeight();
        }

        public void AlterInfo()
        {
            using (var form = new UserInfoForm(User.Current))
                form.ShowDialog(View);
        }

        public void AlterPwd()
        {
            using (var form = new UserPasswordForm())
                form.ShowDialog(View);
        }

        /// <summary>
        /// The sign-in stand-in knows one organisation, the current one.
        /// </summary>
        public void SwitchTeam()
        {
            MessageBox.Show(View, "没有可切换的其他组织。", "切换组织");
        }
    }
}
