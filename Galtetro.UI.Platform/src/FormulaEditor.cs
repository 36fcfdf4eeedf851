using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The formula bar: shows the formula of the current context (cell, column, header, title or
    /// foot cell) and, while it is being edited, takes the references clicked in the grids at its
    /// caret. The bar shows a formula with references by name and writes it in its stored form
    /// (references by id). Enter writes the formula to the context, or shows why it cannot and
    /// stays in the edit; Escape drops the change.
    /// </summary>
    public class FormulaEditor
    {
        private readonly TextBox _view = new TextBox { BorderStyle = BorderStyle.FixedSingle };
        private bool _isPopulating;

        public FormulaEditor()
        {
            _view.TextChanged += (s, e) =>
            {
                if (!_isPopulating && _view.Focused) IsEditing = true;
            };
            _view.KeyDown += View_KeyDown;
        }

        public FormulaContext Context { get; } = new FormulaContext();

        /// <summary>
        /// The references of the formula being edited, outlined in the grids while it is edited.
        /// </summary>
        public List<FormulaDisplayRef> RefIntervals { get; set; }

        public Control View
        {
            get { return _view; }
        }

        public bool IsEditing { get; private set; }

        /// <summary>
        /// True while the edited formula is being written to its context.
        /// </summary>
        public bool IsFinishingEditing { get; private set; }

        /// <summary>
        /// The grid (table or foot editor) clicked last while a formula was edited.
        /// </summary>
        public object LastClickedComponent { get; set; }

        /// <summary>
        /// The colour the next inserted reference is drawn with.
        /// </summary>
        public Color NextColor { get; set; } = Color.Blue;

        /// <summary>
        /// True when a reference inserted at the caret takes the whole column ([A,*]): after a
        /// comparison, or in a parameter that is a condition.
        /// </summary>
        public bool HasStar
        {
            get { return NeedStar(_view.Text, _view.SelectionStart); }
        }

        /// <summary>
        /// Shows the formula of the current context; nothing for a context without one.
        /// </summary>
        public void Populate()
        {
            _isPopulating = true;
            try
            {
                _view.Text = ToDisplayString(GetFormula()) ?? string.Empty;
            }
            finally
            {
                _isPopulating = false;
            }
        }

        public void SetFocus()
        {
            if (!_view.Enabled) return;
            IsEditing = true;
            _view.Focus();
            _view.SelectionStart = _view.TextLength;
        }

        public void InsertRefText(string text)
        {
            InsertRef(_view, text);
            _view.Focus();
        }

        public void RemoveRefAtPos()
        {
            RemoveRef(_view);
        }

        public bool IsInsideINDEX()
        {
            int pos = Math.Min(_view.SelectionStart, _view.TextLength);
            string text = _view.Text;
            int depth = 0;
            for (int i = pos - 1; i >= 0; i--)
            {
                if (text[i] == ')') depth++;
                else if (text[i] == '(' && depth-- == 0 && NameBefore(text, i).Equals("INDEX", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (depth < 0) depth = 0;
            }
            return false;
        }

        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && IsEditing)
            {
                IsFinishingEditing = true;
                try
                {
                    SetFormula(string.IsNullOrWhiteSpace(_view.Text) ? null : new FormulaDisplay(_view.Text.Trim()).ToFormula(Context));
                    IsEditing = false;
                    // The table is shown again with its formulas applied, as the table editor does
                    // after it sets a column's formula (PasteDistinct); its selection is kept. A
                    // title or foot cell, or a caption in header editing, which they leave, keeps
                    // its edit and the bar's context: the table is calculated and drawn again instead.
                    // The record in the ticket view follows, as after a changed cell.
                    if (Context.Kind != FormulaContextKind.TitleOrFoot && Context.Kind != FormulaContextKind.Dimension_ColName)
                        Program.MainForm.TableEditor.PopulateTable();
                    else
                        Program.MainForm.TableEditor.CalcCurrentTable();
                    Program.MainForm.TicketInputEditor.FlagSomeUserStayedCellChanged();
                    (LastClickedComponent as Control)?.Invalidate(true);
                }
                catch (FormulaException ex)
                {
                    UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK);
                    _view.Focus();
                }
                finally
                {
                    IsFinishingEditing = false;
                }
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape && IsEditing)
            {
                IsEditing = false;
                Populate();
                e.SuppressKeyPress = true;
            }
        }

        private string GetFormula()
        {
            switch (Context.Kind)
            {
                case FormulaContextKind.Cell:
                case FormulaContextKind.SelectiveCell:
                case FormulaContextKind.CellFormula:
                case FormulaContextKind.GenerateCellFormula:
                    return Context.Cell?.Formula;
                case FormulaContextKind.Column:
                case FormulaContextKind.ColumnData:
                    return Context.Column?.Formula;
                case FormulaContextKind.Dimension_ColName:
                case FormulaContextKind.ReportTableColHeaderFormula:
                    return Context.Column?.CaptionFormula;
                case FormulaContextKind.TitleOrFoot:
                    return Context.TitleOrFoot?.Formula;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A stored formula with its references by name, as it is edited; a formula that does
        /// not parse as it is.
        /// </summary>
        private string ToDisplayString(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return formula;
            try
            {
                return new FormulaEvaluator(formula).GetDisplayString(new FormulaReferenceModelResolver(Context.Project ?? Project.Current), Context.Table);
            }
            catch (FormulaException)
            {
                return formula;
            }
        }

        private void SetFormula(string formula)
        {
            switch (Context.Kind)
            {
                case FormulaContextKind.Cell:
                case FormulaContextKind.SelectiveCell:
                case FormulaContextKind.CellFormula:
                case FormulaContextKind.GenerateCellFormula:
                    Context.Cell?.UpdateFormula(formula);
                    break;
                case FormulaContextKind.Column:
                case FormulaContextKind.ColumnData:
                    Context.Column?.UpdateFormula(formula);
                    break;
                case FormulaContextKind.Dimension_ColName:
                case FormulaContextKind.ReportTableColHeaderFormula:
                    Context.Column?.UpdateCaptionFormula(formula);
                    break;
                case FormulaContextKind.TitleOrFoot:
                    if (Context.TitleOrFoot != null)
                    {
                        if (!string.IsNullOrEmpty(formula))
                            new FormulaEvaluator(formula).CheckFunctions();
                        Context.TitleOrFoot.Formula = formula;
                        Context.Table?.TagTitleDirty();
                        Context.Table?.TagFootDirty();
                    }
                    break;
            }
        }

        /// <summary>
        /// Puts a reference at the box's caret (over its selection) and leaves the caret after it.
        /// </summary>
        public static void InsertRef(TextBoxBase box, string text)
        {
            box.SelectedText = text ?? string.Empty;
        }

        /// <summary>
        /// Removes the reference that ends at the box's caret ({Table}[A,1], [A,1:B,2], {Table},
        /// ColName([A]) or Foot({Table},1,3)), so a new click replaces it instead of adding one.
        /// </summary>
        public static void RemoveRef(TextBoxBase box)
        {
            string text = box.Text;
            int end = Math.Min(box.SelectionStart, text.Length);
            int start = end;
            if (start > 0 && text[start - 1] == ')')
            {
                int open = MatchBack(text, start - 1, '(', ')');
                string name = open < 0 ? "" : NameBefore(text, open);
                if (name.Equals("ColName", StringComparison.OrdinalIgnoreCase) || name.Equals("Foot", StringComparison.OrdinalIgnoreCase))
                    start = open - name.Length;
            }
            if (start == end && start > 0 && text[start - 1] == ']')
                start = Math.Max(MatchBack(text, start - 1, '[', ']'), 0);
            if (start > 0 && text[start - 1] == '}')
                start = Math.Max(MatchBack(text, start - 1, '{', '}'), 0);
            if (start == end) return;
            box.Select(start, end - start);
            box.SelectedText = string.Empty;
        }

        /// <summary>
        /// True when a reference put at pos takes the whole column: after a comparison sign, in a
        /// condition of Select (even parameters) or If (the first), or in a parameter that
        /// TryCheckFunctionParameterNeedStar marks.
        /// </summary>
        public static bool NeedStar(string text, int pos)
        {
            pos = Math.Min(pos, text.Length);
            if (pos > 0 && (text[pos - 1] == '=' || text[pos - 1] == '>' || text[pos - 1] == '<')) return true;
            int param = 0, depth = 0;
            for (int i = pos - 1; i >= 0; i--)
            {
                char c = text[i];
                if (c == ']' || c == '}') i = MatchBack(text, i, c == ']' ? '[' : '{', c);
                else if (c == ')') depth++;
                else if (c == ',' && depth == 0) param++;
                else if (c == '(' && depth-- == 0)
                {
                    string name = NameBefore(text, i);
                    if (name.Equals("Select", StringComparison.OrdinalIgnoreCase)) return param % 2 == 0;
                    if (name.Equals("If", StringComparison.OrdinalIgnoreCase)) return param == 0;
                    bool b;
                    return TryCheckFunctionParameterNeedStar(name, param, out b) && b;
                }
                if (i < 0) break;
            }
            return false;
        }

        /// <summary>
        /// Whether the function's parameter at index is a condition over whole columns. False when
        /// the function has no such rule.
        /// </summary>
        public static bool TryCheckFunctionParameterNeedStar(string funcName, int paramIndex, out bool needStar)
        {
            needStar = false;
            if ("SumIf".Equals(funcName, StringComparison.OrdinalIgnoreCase))
            {
                needStar = paramIndex == 0;
                return true;
            }
            return false;
        }

        private static int MatchBack(string text, int close, char open, char closeChar)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (text[i] == closeChar) depth++;
                else if (text[i] == open && --depth == 0) return i;
            }
            return -1;
        }

        private static string NameBefore(string text, int pos)
        {
            int i = pos;
            while (i > 0 && (char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_')) i--;
            return text.Substring(i, pos - i);
        }
    }
}
