using System.Collections.Generic;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's table editor, the formula bar and chart editor it works with, and the
    /// validation results it shows.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Re-draws the tool bars' icons for the current theme.
        /// </summary>
        public static ImageProcessor ImageProcess { get; } = new ImageProcessor();

        private TableEditor _tableEditor;
        private FormulaEditor _formulaEditor;
        private ChartEditor _chartEditor;

        /// <summary>
        /// The editor of the table opened from the tree; made when the first table opens.
        /// </summary>
        public TableEditor TableEditor
        {
            get { return _tableEditor ?? (_tableEditor = new TableEditor(this)); }
        }

        /// <summary>
        /// The formula bar above the table.
        /// </summary>
        public FormulaEditor FormulaEditor
        {
            get { return _formulaEditor ?? (_formulaEditor = new FormulaEditor()); }
        }

        public ChartEditor ChartEditor
        {
            get { return _chartEditor ?? (_chartEditor = new ChartEditor()); }
        }

        /// <summary>
        /// The results of the last validation of each table, by its tree node.
        /// </summary>
        public Dictionary<TreeNodeBase, TableValidationInfo> TableValidationResults { get; } = new Dictionary<TreeNodeBase, TableValidationInfo>();

        partial void ShowTableInEditor(Table table)
        {
            var editor = TableEditor;
            if (editor.View.Parent != MainPanel)
            {
                MainPanel.Controls.Clear();
                FormulaEditor.View.Dock = DockStyle.Top;
                MainPanel.Controls.Add(FormulaEditor.View);
                MainPanel.Controls.Add(editor.View);
                // The table fills what the formula bar leaves, so it is docked last.
                editor.View.BringToFront();
            }
            editor.SaveTableNavTreeStatusData();
            editor.Table = table;
            // A formula being edited keeps its table: references clicked in this one are written
            // with this table's name.
            if (!FormulaEditor.IsEditing)
            {
                FormulaEditor.Context.Table = table;
                FormulaEditor.Context.Project = table.Project;
            }
            editor.PopulateTable();
            editor.OnEnterView();
        }

        partial void TableEditorUndo()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.Undo();
        }

        partial void TableEditorRedo()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.Redo();
        }
    }
}
