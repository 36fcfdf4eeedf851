using System;
using System.Collections.Generic;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The auxiliary editor of a cell's comment (a modal window) and of its drop-down list (a
    /// window that stays open while references are picked in the table and closes with Closed).
    /// New starts each edit; the caller then fills View and shows it.
    /// </summary>
    public class AuxEditor
    {
        // 编辑窗口，由New创建。
        public FormAuxEditor View { get; private set; }

        // 指示下拉列表编辑窗口是否打开。
        public bool IsEditing { get; private set; }

        // 下拉列表编辑窗口关闭后。
        public event EventHandler Closed;

        // 开始一次新的编辑。
        public void New()
        {
            View?.Dispose();
            View = new FormAuxEditor();
            Theme.SetCurrentObject(View);
        }

        // 显示注释编辑窗口，返回其结果。
        public DialogResult ShowComment()
        {
            return View.ShowDialog(Program.MainForm?.View);
        }

        // 显示下拉列表编辑窗口，窗口关闭时触发Closed。
        public void ShowList(C1RibbonForm owner)
        {
            View.IsList = true;
            View.FormClosed += (s, e) =>
            {
                IsEditing = false;
                Closed?.Invoke(this, EventArgs.Empty);
            };
            IsEditing = true;
            View.Show(owner);
        }

        // 在光标处插入引用文本并激活编辑窗口。
        public void InsertRefTextAndFocus(string text)
        {
            View.Activate();
            View.Input.SelectedText = text;
            View.Input.Focus();
        }

        // 删除光标处（或紧接光标前）的引用，如{表}[列,1]。
        public void RemoveRefAtPos()
        {
            var input = View.Input;
            var r = FindRefAtPos(input.Text, input.SelectionStart);
            if (r == null) return;
            input.Text = input.Text.Remove(r.Item1, r.Item2 - r.Item1 + 1);
            input.SelectionStart = r.Item1;
        }

        // 光标处点选的列是否应写成通配形式[列,*]。
        public bool UseWildcard()
        {
            string text = View.Input.Text;
            int pos = View.Input.SelectionStart;
            if (pos == 0) return false;
            // After a comparison sign a column stands for each of its values.
            char late = text[pos - 1];
            if (late == '=' || late == '>' || late == '<') return true;
            var func = FindFuncAtPos(text, pos);
            if (func == null) return false;
            // In Select the conditions are the even parameters; in If the first one.
            if ("Select".Equals(func.Item1, StringComparison.OrdinalIgnoreCase)) return func.Item2 % 2 == 0;
            return "If".Equals(func.Item1, StringComparison.OrdinalIgnoreCase) && func.Item2 == 0;
        }

        /// <summary>
        /// The inclusive start and end of the reference ([...] with any {table} before it) that
        /// holds pos or ends just before it; null when there is none.
        /// </summary>
        private static Tuple<int, int> FindRefAtPos(string text, int pos)
        {
            for (int start = text.IndexOf('['); start >= 0; start = text.IndexOf('[', start + 1))
            {
                int end = text.IndexOf(']', start);
                if (end < 0) return null;
                int first = start;
                if (start > 0 && text[start - 1] == '}')
                {
                    int brace = text.LastIndexOf('{', start - 1);
                    if (brace >= 0) first = brace;
                }
                if (pos > first && pos <= end + 1) return Tuple.Create(first, end);
                start = end;
            }
            return null;
        }

        /// <summary>
        /// The name of the innermost function whose parentheses hold pos and the index of the
        /// parameter pos is in; null outside every function.
        /// </summary>
        private static Tuple<string, int> FindFuncAtPos(string text, int pos)
        {
            var stack = new Stack<Tuple<string, int>>();
            char? closing = null;
            for (int i = 0; i < pos; i++)
            {
                char c = text[i];
                // Commas and parentheses inside references and strings do not count.
                if (closing != null)
                {
                    if (c == closing) closing = null;
                }
                else if (c == '[') closing = ']';
                else if (c == '{') closing = '}';
                else if (c == '"') closing = '"';
                else if (c == '(')
                {
                    int j = i;
                    while (j > 0 && (char.IsLetterOrDigit(text[j - 1]) || text[j - 1] == '_')) j--;
                    stack.Push(Tuple.Create(text.Substring(j, i - j), 0));
                }
                else if (c == ')' && stack.Count > 0) stack.Pop();
                else if (c == ',' && stack.Count > 0)
                {
                    var top = stack.Pop();
                    stack.Push(Tuple.Create(top.Item1, top.Item2 + 1));
                }
            }
            return stack.Count > 0 ? stack.Peek() : null;
        }
    }
}
