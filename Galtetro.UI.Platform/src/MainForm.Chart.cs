using Galtetro.Model;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's chart dashboards: a chart node opened from the project tree shows in the
    /// chart editor (the chart input view); leaving it saves the dashboard.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Whether the window shows the opened view alone; nothing switches to full screen yet.
        /// </summary>
        public bool IsInFullScreen { get; set; }

        /// <summary>
        /// The help center; no help documents come with the program.
        /// </summary>
        public void ShowHelpSidebar()
        {
            MessageBox.Show(View, "没有可显示的帮助文档。", "帮助中心");
        }

        /// <summary>
        /// Whether the function menus and hints of the formula being edited offer the function:
        /// the functions offered to users (FunctionInfo.PublicFunctionInfos).
        /// </summary>
        public bool IsAllowShowFunctionInfoAtCurrentView(FunctionInfo info)
        {
            return FunctionInfo.PublicFunctionInfos.Contains(info);
        }

        partial void ShowChartInEditor(TreeChartNode node)
        {
            ChartEditor.Chart = node.Chart;
            ChartEditor.Populate();
            SwitchToChartInputView();
        }

        /// <summary>
        /// Shows the chart editor in the main panel, with the dashboard it holds.
        /// </summary>
        public void SwitchToChartInputView()
        {
            SwitchStateTo(MainFormView.ChartInput);
            if (ChartEditor.View.Parent != MainPanel)
            {
                // The table editor's navigation tree goes with it.
                _tableEditor?.OnLeaveView();
                MainPanel.Controls.Clear();
                MainPanel.Controls.Add(ChartEditor.View);
            }
            ChartEditor.OnEnterView();
        }

        partial void LeaveChartView()
        {
            if (State.ViewKind != MainFormView.ChartInput || ChartEditor.Chart == null)
                return;
            ChartEditor.OnLeaveView();
            ChartEditor.SaveChartCacheData();
            ChartEditor.Chart.Save();
        }
    }
}
