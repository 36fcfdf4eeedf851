using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's status bar; its right side shows the summary of the selected cells.
    /// </summary>
    public class MainFormStatusBar : Panel
    {
        public MainFormStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 24;
            SelectionStats = new SelectionStatsPanel { Dock = DockStyle.Right };
            Controls.Add(SelectionStats);
        }

        public SelectionStatsPanel SelectionStats { get; }

        /// <summary>
        /// Holds the layout of the summary while its pieces are rebuilt, so it is laid out once.
        /// </summary>
        public void SuspendDrawing_DisplaySumValuePanel()
        {
            SuspendLayout();
        }

        public void ResumeDrawing_DisplaySumValuePanel()
        {
            ResumeLayout();
        }
    }
}
