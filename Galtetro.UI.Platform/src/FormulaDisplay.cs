using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A formula as the user writes it (references by name, {表}[列,行]), cut into its parts for
    /// the formula boxes: the colours of its function names, texts and references, the reference
    /// or function call at the caret, and the stored form it stands for.
    /// </summary>
    public class FormulaDisplay
    {
        private static readonly Color FunctionColor = Color.DarkMagenta;
        private static readonly Color TextColor = Color.Brown;

        /// <summary>
        /// The colours references are outlined with, one a reference in turn.
        /// </summary>
        private static readonly Color[] RefColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Magenta, Color.SaddleBrown };

        private readonly string _text;

        /// <summary>
        /// Start and length of each reference, of each function name (a name before "(") and of
        /// each text in quotes.
        /// </summary>
        private readonly List<Tuple<int, int>> _refs = new List<Tuple<int, int>>();
        private readonly List<Tuple<int, int>> _funcNames = new List<Tuple<int, int>>();
        private readonly List<Tuple<int, int>> _texts = new List<Tuple<int, int>>();

        public FormulaDisplay(string displayString)
        {
            _text = displayString ?? string.Empty;
            string s = _text;
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                if (c == '"')
                {
                    // "" inside a text is one quote.
                    while (j < s.Length && (s[j] != '"' || (j + 1 < s.Length && s[j + 1] == '"')))
                        j += s[j] == '"' ? 2 : 1;
                    j = Math.Min(j + 1, s.Length);
                    _texts.Add(Tuple.Create(i, j - i));
                }
                else if (c == '{' || c == '[')
                {
                    j = i;
                    if (s[j] == '{')
                        j = s.IndexOf('}', j) < 0 ? s.Length : s.IndexOf('}', j) + 1;
                    if (j < s.Length && s[j] == '[')
                        j = s.IndexOf(']', j) < 0 ? s.Length : s.IndexOf(']', j) + 1;
                    _refs.Add(Tuple.Create(i, j - i));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_'))
                        j++;
                    int k = j;
                    while (k < s.Length && char.IsWhiteSpace(s[k]))
                        k++;
                    if (k < s.Length && s[k] == '(')
                        _funcNames.Add(Tuple.Create(i, j - i));
                }
                i = j;
            }
        }

        /// <summary>
        /// The stored form (references by id) of the formula, its references resolved in the
        /// context's project, those without {表} in the context's table.
        /// </summary>
        /// <exception cref="FormulaException">The formula does not parse or a reference does not resolve.</exception>
        public string ToFormula(FormulaContext ctx)
        {
            return new FormulaEvaluator(_text).ToStoredFormula(GetResolver(ctx), ctx.Table);
        }

        /// <summary>
        /// Start, length and colour of each function name and each text.
        /// </summary>
        public List<Tuple<int, int, Color>> GetTokenColorIntervals()
        {
            return _funcNames.Select(t => Tuple.Create(t.Item1, t.Item2, FunctionColor))
                .Concat(_texts.Select(t => Tuple.Create(t.Item1, t.Item2, TextColor))).ToList();
        }

        /// <summary>
        /// The references, each written once however often it stands in the formula: where it
        /// stands, its colour and what it points at in the context (Table null when it does not
        /// resolve); and the colour the next new reference takes.
        /// </summary>
        public Tuple<List<FormulaDisplayRef>, Color> GetReferences(FormulaContext ctx)
        {
            var result = new List<FormulaDisplayRef>();
            var byText = new Dictionary<string, FormulaDisplayRef>();
            foreach (var r in _refs)
            {
                string text = _text.Substring(r.Item1, r.Item2);
                FormulaDisplayRef displayRef;
                if (!byText.TryGetValue(text, out displayRef))
                {
                    displayRef = new FormulaDisplayRef { Color = RefColors[result.Count % RefColors.Length], Intervals = new List<Tuple<int, int>>() };
                    Resolve(displayRef, text, ctx);
                    byText.Add(text, displayRef);
                    result.Add(displayRef);
                }
                displayRef.Intervals.Add(r);
            }
            return Tuple.Create(result, RefColors[result.Count % RefColors.Length]);
        }

        /// <summary>
        /// First and last index of the reference the caret at pos stands in or just after; null
        /// when there is none.
        /// </summary>
        public Tuple<int, int> GetRefAtPos(int pos)
        {
            var r = _refs.FirstOrDefault(t => pos > t.Item1 && pos <= t.Item1 + t.Item2);
            return r == null ? null : Tuple.Create(r.Item1, r.Item1 + r.Item2 - 1);
        }

        /// <summary>
        /// The innermost function call the caret at pos stands in (on its name or between its
        /// parentheses): its name, start and length (to the end of the text when it is not
        /// closed); null when there is none.
        /// </summary>
        public Tuple<string, int, int> GetFunExpAtPos(int pos)
        {
            Tuple<string, int, int> result = null;
            foreach (var f in _funcNames)
            {
                int end = CloseOf(_text.IndexOf('(', f.Item1 + f.Item2));
                if (pos >= f.Item1 && pos <= end && (result == null || f.Item1 > result.Item2))
                    result = Tuple.Create(_text.Substring(f.Item1, f.Item2), f.Item1, end - f.Item1);
            }
            return result;
        }

        /// <summary>
        /// The function whose parentheses hold the caret at pos, and the 0-based index of the
        /// parameter the caret is in; a null name when the caret is in no call.
        /// </summary>
        public Tuple<string, int> GetFuncNameAtPos(int pos)
        {
            pos = Math.Min(Math.Max(pos, 0), _text.Length);
            int depth = 0, param = 0;
            for (int i = pos - 1; i >= 0; i--)
            {
                if (InToken(i))
                    continue;
                char c = _text[i];
                if (c == ')')
                    depth++;
                else if (c == ',' && depth == 0)
                    param++;
                else if (c == '(' && depth-- == 0)
                {
                    var f = _funcNames.FirstOrDefault(t => _text.IndexOf('(', t.Item1 + t.Item2) == i);
                    return Tuple.Create(f == null ? null : _text.Substring(f.Item1, f.Item2), param);
                }
            }
            return Tuple.Create((string)null, -1);
        }

        /// <summary>
        /// Index just past the ")" that closes the "(" at open, or the text's length.
        /// </summary>
        private int CloseOf(int open)
        {
            int depth = 0;
            for (int i = open; i < _text.Length; i++)
            {
                if (InToken(i))
                    continue;
                if (_text[i] == '(')
                    depth++;
                else if (_text[i] == ')' && --depth == 0)
                    return i + 1;
            }
            return _text.Length;
        }

        /// <summary>
        /// Whether the character at i is inside a reference or a text, where brackets and commas
        /// do not count.
        /// </summary>
        private bool InToken(int i)
        {
            return _refs.Concat(_texts).Any(t => i >= t.Item1 && i < t.Item1 + t.Item2);
        }

        private static FormulaReferenceResolver GetResolver(FormulaContext ctx)
        {
            return new FormulaReferenceModelResolver(ctx.Project ?? Project.Current);
        }

        /// <summary>
        /// Sets what the reference points at: a column, a cell, or a range ([列1,2:列2,5]) from
        /// Cell to Cell2.
        /// </summary>
        private static void Resolve(FormulaDisplayRef displayRef, string text, FormulaContext ctx)
        {
            try
            {
                int open = text.IndexOf('[');
                string[] parts = open < 0 ? new string[0] : text.Substring(open + 1).TrimEnd(']').Split(':');
                if (parts.Length == 0)
                    return;
                var first = Target(text.Substring(0, open) + "[" + parts[0] + "]", ctx);
                if (first is Column)
                {
                    displayRef.Kind = FormulaDisplayRefKind.Column;
                    displayRef.Column = (Column)first;
                    displayRef.Table = displayRef.Column.Table;
                }
                else if (first is Cell)
                {
                    displayRef.Cell = (Cell)first;
                    displayRef.Cell2 = parts.Length > 1 ? Target(text.Substring(0, open) + "[" + parts[1] + "]", ctx) as Cell : null;
                    displayRef.Kind = displayRef.Cell2 != null ? FormulaDisplayRefKind.Set : FormulaDisplayRefKind.Cell;
                    displayRef.Table = displayRef.Cell.Table;
                }
            }
            catch (FormulaException)
            {
                // A reference that does not resolve is coloured but points at nothing.
            }
        }

        private static object Target(string reference, FormulaContext ctx)
        {
            var segments = new FormulaEvaluator(reference).GetFormulaTooltipSegments(GetResolver(ctx), ctx.Table).Item1;
            return segments.Count == 0 ? null : segments[0].Ref;
        }
    }
}
