/*
 * Turns column-to-column paste actions into column formulas or combo-list styles, and runs the
 * editing session for a table-level control formula. Most paste methods build references of the
 * form "[2:" table id ":" column id "]". The formula-based ones either set a new formula or let
 * FormulaEvaluator merge into the existing one, replacing it on FormulaException, then call
 * PopulateTable to refresh the grid. SetControlFormula locks parts of the UI and shows
 * FormControlFormula without blocking. Its Closed handler then calls
 * ControlFormulaCloseRestoreState, which undoes that setup and restores the saved selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.UI.Controls;
using Galtetro.Model;
using Column = Galtetro.Model.Column;
using System.Linq;

using TextBox = Galtetro.UI.Controls.C1TextBoxEx;
using CellStyle = Galtetro.Model.CellStyle;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// A static constructor can only assign static members, so these cursors, pens, brushes,
        /// timers and editors are created once and shared by every TableEditor instance.
        /// </summary>
        static TableEditor()
        {
            // Each cursor is read from an embedded resource byte array wrapped in a MemoryStream.
            CursorCross = new Cursor(new MemoryStream(UI.Platform.Properties.Resources.Fill));
            CursorTable = new Cursor(new MemoryStream(UI.Platform.Properties.Resources.table));
            CursorRowHeader = new Cursor(new MemoryStream(UI.Platform.Properties.Resources.RowHeader));
            CursorColumnHeader = new Cursor(new MemoryStream(UI.Platform.Properties.Resources.ColumnHeader));
            _curFormatBrush = new Cursor(new MemoryStream(UI.Platform.Properties.Resources.cursortable));
            // Center alignment makes the outline straddle the cell edge instead of being drawn
            // inside it.
            _penFormulaCell = new Pen(Color.Red, 1f) { Alignment = System.Drawing.Drawing2D.PenAlignment.Center };
            _penThick = new Pen(Color.Black, 2f);
            _penThin = new Pen(Color.Black, 1f);
            PenResizeDragging = new Pen(Color.Gray, 1) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
            _penFormulaRefRect = new Pen(Color.Red, 1f) { Alignment = System.Drawing.Drawing2D.PenAlignment.Center };
            // Its DashOffset is reset to 0 by ControlFormulaCloseRestoreState when the
            // control-formula session ends.
            _penAnimateDash = new Pen(Color.Red, 1f)
            {
                DashStyle = System.Drawing.Drawing2D.DashStyle.Dash,
                Alignment = System.Drawing.Drawing2D.PenAlignment.Center
            };
            _brushFormulaRefRect = new SolidBrush(Color.Red);
            _cancelManualInputBackgroundBrush = new SolidBrush(Color.Gray);

            // _timerFormulaHighlight ticks every 100 ms and is started by SetControlFormula and
            // stopped by ControlFormulaCloseRestoreState; the warning timer ticks every 500 ms.
            _timerFormulaHighlight = new Timer() { Interval = 100 };
            _timerWarningHighlight = new Timer() { Interval = 500 };

            _dateEdit = new TextBox() { FormatType = C1.Win.C1Input.FormatTypeEnum.CustomFormat };
            _timeEdit = new TextBox();
            RemindColor = Color.FromArgb(255, 106, 0);
            _dateEdit.EditFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.CustomFormat;
            _timeEdit.FormatType = C1.Win.C1Input.FormatTypeEnum.CustomFormat;
            // The shared time editor uses a custom format and does not show its own error message.
            _timeEdit.ErrorInfo.ShowErrorMessage = false;
        }

        /// <summary>
        /// For source column 7 of table 5, a destination without a formula gets
        /// "Distinct([2:5:7])". A destination with a formula has the source merged into it by
        /// FormulaEvaluator.PasteDistinct.
        /// </summary>
        public void PasteDistinct(Column srcCol, Column dstCol)
        {
            try
            {
                if (!dstCol.HasFormula)
                    dstCol.UpdateFormula("Distinct([2:" + srcCol.Table.Id + ":" + srcCol.Id + "])");
                else
                {
                    // A FormulaException raised while parsing or merging the existing formula is
                    // not reported; the formula is simply overwritten with a fresh Distinct call.
                    try
                    {
                        var eval = new FormulaEvaluator(dstCol.Formula);
                        dstCol.UpdateFormula(eval.PasteDistinct(srcCol));
                    }
                    catch (FormulaException)
                    {
                        dstCol.UpdateFormula("Distinct([2:" + srcCol.Table.Id + ":" + srcCol.Id + "])");
                    }
                }
                // Runs only when UpdateFormula succeeded, so the grid shows the new formula
                // results.
                PopulateTable();
            }
            catch (FormulaNotApplicableException ex)
            {
                // A not-applicable formula is shown to the user without being logged.
                UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, "", false);
            }
            catch (Exception ex)
            {
                // Any other failure, including a FormulaException from the fallback UpdateFormula,
                // is logged and then shown.
                LogWriter.Log(ex, null);
                UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, "", false);
            }
        }

        /// <summary>
        /// Does nothing when the source table has no stored filter. Otherwise each filter becomes
        /// formula text, later filters are joined by their own Relation, and the source reference
        /// is appended. Example: filters A then B with relation And give "DistinctF(A And
        /// B,[2:5:7])".
        /// </summary>
        public void PasteFilter(Column srcCol, Column dstCol)
        {
            if (!string.IsNullOrEmpty(srcCol.Table.FilterInfo))
            {
                var fs = new FilterCollection();
                fs.Deserialize(srcCol.Table.FilterInfo);
                var sb = new StringBuilder();
                // If the deserialized collection is empty, sb stays empty and the formula built
                // below is "DistinctF()".
                if (fs.Count > 0)
                {
                    string s = FilterToFormula(srcCol.Table, fs.First());
                    // An empty string means the filter could not be rendered, so the whole paste
                    // stops before dstCol is touched.
                    if (string.IsNullOrEmpty(s))
                        return;
                    sb.Append(s);
                    if (fs.Count > 1)
                    {
                        foreach (FilterBase f in fs.Skip(1))
                        {
                            s = FilterToFormula(srcCol.Table, f);
                            if (string.IsNullOrEmpty(s))
                                return;
                            // The relation comes from the filter being appended, not from the one
                            // before it.
                            sb.Append(string.Format(" {0} {1}", f.Relation, s));
                        }
                    }
                    sb.Append(",[2:" + srcCol.Table.Id + ":" + srcCol.Id + "]");
                }
                try
                {
                    if (!dstCol.HasFormula)
                        dstCol.UpdateFormula("DistinctF(" + sb.ToString() + ")");
                    else
                    {
                        try
                        {
                            var eval = new FormulaEvaluator(dstCol.Formula);
                            dstCol.UpdateFormula(eval.PasteFilter(sb.ToString()));
                        }
                        catch (FormulaException)
                        {
                            dstCol.UpdateFormula("DistinctF(" + sb.ToString() + ")");
                        }
                    }
                    PopulateTable();
                }
                catch (FormulaNotApplicableException ex)
                {
                    UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, "", false);
                }
                catch (FormulaException)
                {
                    UI.Controls.MessageBox.Show(MessageBoxIcon.None, "粘贴为DistinctF公式过程中出现错误。",
                        MessageBoxButtons.OK, "", false);
                    return;
                }
            }
        }

        /// <summary>
        /// Finds the filtered column by its parsed id and lets the filter render itself against
        /// that column's reference. Any exception from ToFormula becomes "", which callers treat as
        /// abort. Lookup or parse errors happen outside the try and propagate.
        /// </summary>
        private string FilterToFormula(Table srcTable, FilterBase f)
        {
            Column col = srcTable.Columns.GetById(Id64.Parse(f.ColumnId));
            string fn = string.Format("[2:{0}:{1}]", srcTable.Id, col.Id);
            try
            {
                return f.ToFormula(fn);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Checks the destination's current formula first; if TryApplyFormula throws
        /// FormulaException, a message is shown and the dialog never opens. On OK, the dialog's
        /// result formula replaces the destination formula; any other result leaves dstCol
        /// unchanged.
        /// </summary>
        public void PasteAdvanced(string formTitle, string functionName, Column srcCol, Column dstCol)
        {
            try
            {
                dstCol.TryApplyFormula(true, true, true);
            }
            catch (FormulaException)
            {
                UI.Controls.MessageBox.Show(MessageBoxIcon.None, "目标列的当前列公式有错误，请修正目标列的列公式后再执行粘贴操作。", MessageBoxButtons.OK, "", false);
                return;
            }
            var f = new FormAdvancedPaste();
            f.FunctionName = functionName;
            f.Form.Text = formTitle;
            f.SrcTable = srcCol.Table;
            f.DstTable = dstCol.Table;
            f.SrcCol = srcCol;
            f.DstCol = dstCol;
            // Called after both tables and columns are assigned to the dialog.
            f.GuessMatchCols();
            if (f.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    dstCol.UpdateFormula(f.GetResultFormula());
                }
                catch (FormulaException)
                {
                    UI.Controls.MessageBox.Show(MessageBoxIcon.None, "列公式有错误，请修正列公式后再执行粘贴操作。",
                        MessageBoxButtons.OK, "", false);
                    return;
                }
                PopulateTable();
            }
        }

        /// <summary>
        /// Leaves the formula alone and points the destination style's ComboList at the source
        /// column. MutateAndGet runs the lambda on the current style and returns the style that
        /// UpdateStyle then applies.
        /// </summary>
        public void PasteSimpleList(Column srcCol, Column dstCol)
        {
            var style = dstCol.Table.CellStyles.MutateAndGet(dstCol.Style, (CellStyle cs) =>
            {
                // Uses a clone of the existing format, or a new DataFormat when the style has
                // none, so the other format settings are kept.
                DataFormat newFormat = cs.Format?.Clone() ?? new DataFormat();
                newFormat.ComboList = "[2:" + srcCol.Table.Id + ":" + srcCol.Id + "]";
                cs.Format = newFormat;
            });
            dstCol.UpdateStyle(style);
        }

        /// <summary>
        /// The first source column is both the first argument and part of the list. For columns 1
        /// and 2 of table 5: "TreeList([2:5:1],[2:5:1],[2:5:2])". An empty srcCols makes srcCols[0]
        /// throw.
        /// </summary>
        public void PasteTreeList(List<Column> srcCols, Column dstCol)
        {
            var style = dstCol.Table.CellStyles.MutateAndGet(dstCol.Style, (CellStyle cs) =>
            {
                string fn = string.Join(",",
                        from c in srcCols
                        select string.Format("[2:{0}:{1}]", c.Table.Id, c.Id));
                DataFormat newFormat = cs.Format?.Clone() ?? new DataFormat();
                newFormat.ComboList = string.Format("TreeList([2:{0}:{1}],{2})", srcCols[0].Table.Id, srcCols[0].Id, fn);
                cs.Format = newFormat;
            });
            dstCol.UpdateStyle(style);
        }

        /// <summary>
        /// Same shape as PasteTreeList but builds a TableList expression, for example
        /// "TableList([2:5:1],[2:5:1],[2:5:2])".
        /// </summary>
        public void PasteTableList(List<Column> srcCols, Column dstCol)
        {
            var style = dstCol.Table.CellStyles.MutateAndGet(dstCol.Style, (CellStyle cs) =>
            {
                string fn = string.Join(",",
                        from c in srcCols
                        select string.Format("[2:{0}:{1}]", c.Table.Id, c.Id));
                DataFormat newFormat = cs.Format?.Clone() ?? new DataFormat();
                newFormat.ComboList = string.Format("TableList([2:{0}:{1}],{2})", srcCols[0].Table.Id, srcCols[0].Id, fn);
                cs.Format = newFormat;
            });
            dstCol.UpdateStyle(style);
        }

        #region 表格控制公式
        /// <summary>
        /// 设置表格项控制公式
        /// </summary>
        public void SetControlFormula()
        {
            // A locked table cannot enter control-formula editing.
            if (this.IsTableLocked)
                return;
            this.ToolBar.Enabled = false;
            _grid.Styles.Highlight.ForeColor = Color.Black;
            _grid.Styles.Highlight.BackColor = Color.Transparent;
            _timerFormulaHighlight.Start();
            FormulaEditor.Context.Kind = FormulaContextKind.TableControlFormula;
            FormulaEditor.Context.Table = this.Table;
            FormulaEditor.View.Enabled = false;
            // Saved before the grid selection is cleared below; ControlFormulaCloseRestoreState
            // reselects this range.
            AuxEditSelectionPreserve = _grid.BodySelection;
            Program.MainForm.CurrentEdition.Ribbon.Enabled = false;
            FormControlFormula.New();
            // The handler unsubscribes itself when the form closes, so each session holds one
            // subscription.
            FormControlFormula.Closed += new EventHandler(FormControlFormula_Closed);
            _grid.Select(-1, -1);
            FormControlFormula.Result = Table.ControlFormula;
            // Show returns immediately; applying the result and restoring the UI happen in
            // FormControlFormula_Closed.
            FormControlFormula.Show();
        }

        /// <summary>
        /// The finally block resumes the navigation panel in reverse order of suspension, even if
        /// restoring state or updating the formula throws.
        /// </summary>
        void FormControlFormula_Closed(object sender, EventArgs e)
        {
            Program.MainForm.SuspendNavPanelDrawing();// 暂停导航控件渲染绘制以降低加载时间
            Program.MainForm.SuspendNavPanelVisible();// 暂停导航控件渲染绘制以降低加载时间
            try
            {
                ControlFormulaCloseRestoreState();
                // Removal with a new delegate works because delegates compare equal by target and
                // method.
                FormControlFormula.Closed -= new EventHandler(FormControlFormula_Closed);
                if (FormControlFormula.DialogResult == DialogResult.OK)
                {
                    // The new formula is stored before the trial evaluation, so it is kept even
                    // when evaluation raises FormulaException.
                    Table.UpdateControlFormula(FormControlFormula.Result);
                    try
                    {
                        // v.5.24-250218-增加:为了计算表格控制公式里的单元格引用，需要先行计算一次表格控制公式。
                        Table.EvalControlFormula();
                    }
                    catch (FormulaException)
                    {
                    }
                }
                // Repaints whether the dialog was accepted or cancelled.
                this.Invalidate();
            }
            finally
            {
                Program.MainForm.ResumeNavPanelVisible();
                Program.MainForm.ResumeNavPanelDrawing();
            }
        }

        /// <summary>
        /// Undoes the SetControlFormula setup: re-enables the ribbon, stops the highlight timer,
        /// resets the dash animation and reapplies the theme's highlight colors.
        /// </summary>
        public void ControlFormulaCloseRestoreState()
        {
            Program.MainForm.CurrentEdition.Ribbon.Enabled = true;
            _timerFormulaHighlight.Stop();
            _penAnimateDash.DashOffset = 0f;
            _grid.Styles.Highlight.ForeColor = UI.Controls.Theme.SelectedJalrorioTheme.GetC1Theme().GetColor(@"C1FlexGrid\Styles\Highlight\ForeColor");
            _grid.Styles.Highlight.BackColor = UI.Controls.Theme.SelectedJalrorioTheme.GetBackgroundSolidColor(@"C1FlexGrid\Styles\Highlight\Background");
            // The context is cloned before the cache is cleared and Table is reassigned, and its
            // table drives node selection, Table and PopulateTable.
            FormulaContext _FormulaContext = FormulaEditor.Context.Clone();
            FormulaEvaluator.ClearCache();
            _owner.ProjectHierarchy.FindAndSelectNode(_FormulaContext.Table.TreeNode);
            Table = _FormulaContext.Table;
            PopulateTable();
            _owner.SwitchStateTo(MainFormView.Table);
            _grid.Focus();
            // Restores the body selection saved by SetControlFormula.
            Select(AuxEditSelectionPreserve.r1, AuxEditSelectionPreserve.c1, AuxEditSelectionPreserve.r2, AuxEditSelectionPreserve.c2);
            this.FormulaEditor.RefIntervals = null;
        }
        #endregion
    }
}
