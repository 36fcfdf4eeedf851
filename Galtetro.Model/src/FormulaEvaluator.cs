using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The formula engine: parses a formula once (parsed formulas are kept by their text until
    /// ClearCache), evaluates it against Env, shows it with names instead of ids, and rewrites its
    /// references when it is pasted elsewhere.
    ///
    /// Grammar (function names and AND/OR in any case):
    ///   formula := expr { ";" expr }                  (the statements of a control formula)
    ///   expr    := and { OR and }      and := compare { AND compare }
    ///   compare := concat [ ("=" | "&lt;&gt;" | "&lt;" | "&gt;" | "&lt;=" | "&gt;=") concat ]
    ///   concat  := sum { "&amp;" sum }   sum := product { ("+" | "-") product }
    ///   product := unary { ("*" | "/") unary }        unary := "-" unary | primary
    ///   primary := number | "text" ("" inside for ") | "(" expr ")" | name "(" [expr {"," expr}] ")"
    ///            | [ "{" table name "}" ] "[" reference "]"
    ///            | "{" table name "}"                  (a table: Foot's first argument)
    /// References are stored by id and shown by name:
    ///   [1:table:cell]         [列,3]           a cell (rows are 1-based)
    ///   [2:table:column]       [列]             a column; in an operator or IF it is the column's
    ///                                           cell in the row being evaluated
    ///   [3:table:cell:cell]    [列1,2:列2,5]    a range
    ///   [4:table:column]       [列,*]           the column's cell in the formula's own row
    ///   [6:table:headerCell]   (shown as a cell) the data below a header cell
    /// Column names are Column.GetUniqueFormulaName(); {name} is the other table's canonical name.
    /// Functions: SUM, AVERAGE, COUNT, MAX, MIN over values, columns and ranges (text is skipped),
    /// IF(condition, then[, else]), SUMIF(condition, column) (the condition is read at each row of
    /// the summed column), VLOOKUP(condition, column) (the column's value at the first row whose
    /// condition holds, empty where none), DISTINCT(column, …) (the distinct non-empty values,
    /// one a row), DistinctUp and DistinctDown (the same sorted ascending, descending),
    /// DistinctF(condition, column, …) (DISTINCT of each column's cells whose condition holds, the
    /// condition read at each row as by SUMIF), Foot({table}, row, column) (the value of the
    /// table's foot cell, 1-based) and ColName(column) (the column's caption).
    /// Columns leave out total and subtotal rows, so a total row can sum its own column.
    /// </summary>
    public partial class FormulaEvaluator
    {
        private static readonly Dictionary<string, Node> ParsedFormulas = new Dictionary<string, Node>();

        private static readonly RowRole[] TotalRoles = { RowRole.Total, RowRole.SubTotal, RowRole.Subtotal, RowRole.AUTO_TOTAL, RowRole.USER_TOTAL };

        internal readonly Node Root;

        private readonly Dictionary<Reference, Target> _targets = new Dictionary<Reference, Target>();

        private FormulaEvaluationEnvironment _env;

        /// <exception cref="FormulaSyntaxException">The text does not follow the grammar.</exception>
        public FormulaEvaluator(string formula)
        {
            formula = formula ?? string.Empty;
            lock (ParsedFormulas)
            {
                if (!ParsedFormulas.TryGetValue(formula, out Root))
                    ParsedFormulas[formula] = Root = new Parser(formula).Parse();
            }
        }

        public FormulaEvaluationEnvironment Env
        {
            get { return _env; }
            set { _env = value; _targets.Clear(); }
        }

        /// <summary>
        /// Forgets the parsed formulas; called whenever the tables' structure changes.
        /// </summary>
        public static void ClearCache()
        {
            lock (ParsedFormulas)
                ParsedFormulas.Clear();
        }

        #region Evaluation

        /// <summary>
        /// The formula's value at Env.RowIndex: a number or text, a CellsOperand for a bare column
        /// or range, a ValueSetOperand for DISTINCT.
        /// </summary>
        public Operand EvaluateToOperand()
        {
            return Eval(Root, NewContext(), true);
        }

        /// <summary>
        /// Evaluates with the references to the two ledger virtual tables read through the
        /// context's column resolvers (the column id is the virtual column's position).
        /// </summary>
        public Operand EvaluateOnLedgerVirtualTable(LedgerVirtualTableEvalContext context, Id64 balanceTableId, Id64 voucherTableId)
        {
            var x = NewContext();
            x.Ledger = context;
            x.BalanceId = balanceTableId;
            x.VoucherId = voucherTableId;
            return Eval(Root, x, true);
        }

        /// <summary>
        /// The value a cell at Env.RowIndex takes: a number (double), text, or null for empty.
        /// A column or value set is read at the row.
        /// </summary>
        internal object EvaluateValue()
        {
            var x = NewContext();
            var result = Eval(Root, x, true);
            var cells = result as CellsOperand;
            if (cells != null)
            {
                var list = cells.Cells.ToList();
                result = ValueOf(list.Count == 1 ? list[0] : list.ElementAtOrDefault(x.Row));
            }
            var set = result as ValueSetOperand;
            if (set != null)
                result = set.Set.Select(t => t.Item2).ElementAtOrDefault(x.Row) ?? (Operand)StringOperand.Empty;
            var value = result.Evaluate();
            return value is string && ((string)value).Length == 0 ? null : value;
        }

        private Context NewContext()
        {
            int row = Env?.RowIndex ?? -1;
            return new Context { Row = row, HostRow = row };
        }

        private Operand Eval(Node n, Context x, bool set)
        {
            switch (n.Kind)
            {
                case 'n': return new NumberOperand(double.Parse(n.Text, CultureInfo.InvariantCulture));
                case 's': return new StringOperand(n.Text);
                case 'p': return Eval(n.Args[0], x, set);
                case 'u': return new NumberOperand(-Number(Eval(n.Args[0], x, false)));
                case 'b': return Binary(n.Text, Eval(n.Args[0], x, false), Eval(n.Args[1], x, false));
                case 'c': return Call(n, x);
                case 'r': return EvalReference(n.Ref, x, set);
                default:
                    Operand last = StringOperand.Empty;
                    foreach (var statement in n.Args)
                        last = Eval(statement, x, set);
                    return last;
            }
        }

        private static Operand Binary(string op, Operand a, Operand b)
        {
            switch (op)
            {
                case "+": return new NumberOperand(Number(a) + Number(b));
                case "-": return new NumberOperand(Number(a) - Number(b));
                case "*": return new NumberOperand(Number(a) * Number(b));
                case "/":
                    double divisor = Number(b);
                    if (divisor == 0)
                        throw new FormulaNotApplicableException("除数为0");
                    return new NumberOperand(Number(a) / divisor);
                case "&": return new StringOperand(a.ToStringOp().Value + b.ToStringOp().Value);
                case "=": return a.Equal(b);
                case "<>": return Bool(a.Equal(b).ToBool() != true);
                case "AND": return Bool(Truth(a) && Truth(b));
                case "OR": return Bool(Truth(a) || Truth(b));
            }
            NumberOperand na = a.ToNumber(), nb = b.ToNumber();
            int c = na != null && nb != null ? na.Value.CompareTo(nb.Value) : string.CompareOrdinal(a.ToStringOp().Value, b.ToStringOp().Value);
            switch (op)
            {
                case "<": return Bool(c < 0);
                case ">": return Bool(c > 0);
                case "<=": return Bool(c <= 0);
                default: return Bool(c >= 0);
            }
        }

        private Operand Call(Node n, Context x)
        {
            var args = n.Args;
            switch (n.Text.ToUpperInvariant())
            {
                case "SUM": return new NumberOperand(Numbers(args, x).Sum());
                case "AVERAGE":
                    var values = Numbers(args, x);
                    return new NumberOperand(values.Count == 0 ? 0 : values.Average());
                case "COUNT": return new NumberOperand(Numbers(args, x).Count);
                case "MAX":
                    values = Numbers(args, x);
                    return new NumberOperand(values.Count == 0 ? 0 : values.Max());
                case "MIN":
                    values = Numbers(args, x);
                    return new NumberOperand(values.Count == 0 ? 0 : values.Min());
                case "IF":
                    Arity(n, 2, 3);
                    if (Truth(Eval(args[0], x, false)))
                        return Eval(args[1], x, false);
                    return args.Count > 2 ? Eval(args[2], x, false) : StringOperand.Empty;
                case "SUMIF":
                    Arity(n, 2, 2);
                    double sum = 0;
                    foreach (var cell in CellsOf(Eval(args[1], x, true), n.Text))
                    {
                        var number = ValueOf(cell).ToNumber();
                        if (number != null && Truth(Eval(args[0], x.At(cell.Row.Index), false)))
                            sum += number.Value;
                    }
                    return new NumberOperand(sum);
                case "VLOOKUP":
                    Arity(n, 2, 2);
                    foreach (var cell in CellsOf(Eval(args[1], x, true), n.Text))
                    {
                        if (Truth(Eval(args[0], x.At(cell.Row.Index), false)))
                            return ValueOf(cell);
                    }
                    return StringOperand.Empty;
                case "DISTINCT":
                case "DISTINCTF":
                    return new ValueSetOperand(Distinct(n, x));
                case "DISTINCTUP":
                    return new ValueSetOperand(Distinct(n, x).OrderByCellValue(t => t.Item2.Evaluate()).ToList());
                case "DISTINCTDOWN":
                    return new ValueSetOperand(Distinct(n, x).OrderByCellValueDescending(t => t.Item2.Evaluate()).ToList());
                case "FOOT":
                    Arity(n, 3, 3);
                    var table = Unwrap(args[0]).Kind == 't' ? Env?.Resolver?.GetTable(Unwrap(args[0]).Text) : null;
                    int footRow = (int)Number(Eval(args[1], x, false)) - 1, footCol = (int)Number(Eval(args[2], x, false)) - 1;
                    if (table == null || footRow < 0 || footRow >= table.Foot.Rows.Count || footCol < 0 || footCol >= table.Foot.Rows[footRow].Cells.Count)
                        throw new FormulaBadReferenceException("引用不存在：" + Text(n, Raw));
                    return Cell.ChangeToValueOperand(table.Foot.GetCell(footRow, footCol).Value, null);
                case "COLNAME":
                    Arity(n, 1, 1);
                    if (Unwrap(args[0]).Kind != 'r')
                        throw new FormulaTypeMismatchException(n.Text + " 的参数须是列");
                    return new StringOperand(Resolve(Unwrap(args[0]).Ref).Column.Caption ?? string.Empty);
                case "GETVALUE": return ChartInputValue(n, x);
                case "TABLE": return DataTable(n, x);
                case "TREELIST": return TreeList(n, x);
                case "TABLEH": return SummaryTable(n, x);
                case "TABLECROSS": return CrossTable(n, x);
                default:
                    throw new FormulaNotApplicableException("不支持的函数：" + n.Text);
            }
        }

        private List<double> Numbers(List<Node> args, Context x)
        {
            var numbers = new List<double>();
            foreach (var arg in args)
            {
                var op = Eval(arg, x, true);
                var values = op is CellsOperand ? ((CellsOperand)op).Cells.Select(c => (Operand)ValueOf(c))
                    : op is ValueSetOperand ? ((ValueSetOperand)op).Set.Select(t => (Operand)t.Item2)
                    : new[] { op };
                numbers.AddRange(values.Select(v => v.ToNumber()).Where(v => v != null).Select(v => v.Value));
            }
            return numbers;
        }

        /// <summary>
        /// The distinct non-empty values of DISTINCT's columns (DistinctF: of each condition's
        /// column, the cells at whose rows the condition holds), each with its row, in order met.
        /// </summary>
        private List<Tuple<Row, ValueOperand>> Distinct(Node n, Context x)
        {
            int step = n.Text.Equals("DistinctF", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
            if (n.Args.Count % step != 0)
                throw new FormulaSyntaxException(n.Text + " 的参数个数不对");
            var seen = new HashSet<string>();
            var distinct = new List<Tuple<Row, ValueOperand>>();
            for (int i = 0; i < n.Args.Count; i += step)
                foreach (var cell in CellsOf(Eval(n.Args[i + step - 1], x, true), n.Text))
                {
                    var value = ValueOf(cell);
                    if (value.ToStringOp().Value.Length > 0 && (step == 1 || Truth(Eval(n.Args[i], x.At(cell.Row.Index), false))) && seen.Add(value.ToStringOp().Value))
                        distinct.Add(Tuple.Create(cell.Row, value));
                }
            return distinct;
        }

        private static IEnumerable<Cell> CellsOf(Operand op, string function)
        {
            if (!(op is CellsOperand))
                throw new FormulaTypeMismatchException(function + " 的参数须是列或区域");
            return ((CellsOperand)op).Cells;
        }

        private Operand EvalReference(Reference r, Context x, bool set)
        {
            if (x.Ledger != null && r.Ids != null && (r.TableId == x.BalanceId || r.TableId == x.VoucherId))
            {
                var column = (r.TableId == x.BalanceId ? x.Ledger.BalanceTable_ResolveColumn : x.Ledger.VoucherTable_ResolveColumn)?.Invoke(r.Ids[0]);
                if (column == null)
                    throw new FormulaBadReferenceException("引用不存在：" + r.Raw);
                return set ? (Operand)column : ValueOf(column.Cells.ElementAtOrDefault(x.Row));
            }
            var t = Resolve(r);
            switch (r.Kind)
            {
                case 1:
                    return ValueOf(t.Cell);
                case 4:
                    return ValueOf(RowCell(t, x.HostRow));
                case 2:
                    return set ? (Operand)new CellsOperand(ColumnCells(t.Table, t.Column)) : ValueOf(RowCell(t, x.Row));
                default:
                    if (!set)
                        throw new FormulaTypeMismatchException("区域不能直接参与运算：" + r.Raw);
                    return new CellsOperand(RangeCells(r, t));
            }
        }

        private static Cell RowCell(Target t, int row)
        {
            if (row < 0 || row >= t.Table.Rows.Count)
                throw new FormulaColumnWildcardNoRowException("公式引用的列没有本表对应的行");
            return t.Table[row, t.Column.Index];
        }

        private static List<Cell> ColumnCells(Table table, Column column)
        {
            return table.Rows.Where(r => !TotalRoles.Contains(r.Role)).Select(r => table[r.Index, column.Index]).ToList();
        }

        /// <summary>
        /// The cells of a range, or of a header cell's data: the rows below it down to the next
        /// header or total row.
        /// </summary>
        private static List<Cell> RangeCells(Reference r, Target t)
        {
            if (r.Kind == 6)
                return t.Table.Rows.Skip(t.Cell.Row.Index + 1)
                    .TakeWhile(row => row.Role != RowRole.Header && !TotalRoles.Contains(row.Role))
                    .Select(row => t.Table[row.Index, t.Cell.Column.Index]).ToList();
            return t.Table.EnumerateCellRange(Math.Min(t.Cell.Row.Index, t.Cell2.Row.Index), Math.Min(t.Cell.Column.Index, t.Cell2.Column.Index),
                Math.Max(t.Cell.Row.Index, t.Cell2.Row.Index), Math.Max(t.Cell.Column.Index, t.Cell2.Column.Index)).ToList();
        }

        /// <summary>
        /// The cells a reference covers (a [列,*] reference: its cell in the row at Env.RowIndex).
        /// </summary>
        private List<Cell> ReferenceCells(Reference r, int row)
        {
            var t = Resolve(r);
            switch (r.Kind)
            {
                case 1: return new List<Cell> { t.Cell };
                case 2: return ColumnCells(t.Table, t.Column);
                case 4: return new List<Cell> { RowCell(t, row) };
                default: return RangeCells(r, t);
            }
        }

        private static ValueOperand ValueOf(Cell cell)
        {
            return cell == null ? StringOperand.Empty : Cell.ChangeToValueOperand(cell.Value, null);
        }

        private static double Number(Operand op)
        {
            var text = op.ToStringOp().Value;
            if (text.Trim().Length == 0)
                return 0;
            var number = op.ToNumber();
            if (number == null)
                throw new FormulaTypeMismatchException("“" + text + "”不是数值");
            return number.Value;
        }

        /// <summary>
        /// A condition: a number is true unless 0, text is true unless empty.
        /// </summary>
        private static bool Truth(Operand op)
        {
            var number = op.ToNumber();
            return number != null ? number.Value != 0 : op.ToStringOp().Value.Length > 0;
        }

        private static NumberOperand Bool(bool value)
        {
            return new NumberOperand(value ? 1 : 0);
        }

        private static void Arity(Node call, int min, int max)
        {
            if (call.Args.Count < min || call.Args.Count > max)
                throw new FormulaSyntaxException(call.Text + " 的参数个数不对");
        }

        /// <summary>
        /// Applies a control formula to its table: each statement is Lock(ref[, condition]),
        /// LockRow(condition), ForeColor(ref, "colour"[, condition]), BackColor(ref, "colour"[,
        /// condition]), Warning(ref[, condition]) or Remind(ref[, condition]); a condition is read
        /// at each cell's row (LockRow: at each row).
        /// </summary>
        internal void ApplyControl(Table table)
        {
            foreach (var statement in Root.Kind == ';' ? Root.Args : new List<Node> { Root })
            {
                var call = Unwrap(statement);
                string name = call.Kind == 'c' ? call.Text.ToUpperInvariant() : null;
                if (name == "LOCKROW")
                {
                    Arity(call, 1, 1);
                    foreach (var row in table.Rows.Where(r => Truth(Eval(call.Args[0], new Context { Row = r.Index, HostRow = r.Index }, false))))
                        table.ControlLockRows.Add(row);
                    continue;
                }
                int condition = name == "FORECOLOR" || name == "BACKCOLOR" ? 2 : 1;
                if (name != "LOCK" && name != "WARNING" && name != "REMIND" && condition == 1)
                    throw new FormulaSyntaxException("控制公式的每一句须是 Lock、LockRow、ForeColor、BackColor、Warning 或 Remind");
                Arity(call, condition, condition + 1);
                if (call.Args[0].Kind != 'r')
                    throw new FormulaTypeMismatchException(call.Text + " 的第一个参数须是引用");
                var color = Color.Empty;
                if (condition == 2)
                {
                    var text = Eval(call.Args[1], NewContext(), false).ToStringOp().Value;
                    try { color = ColorTranslator.FromHtml(text); }
                    catch (Exception) { throw new FormulaTypeMismatchException("不是颜色：" + text); }
                }
                foreach (var cell in ReferenceCells(call.Args[0].Ref, Env?.RowIndex ?? -1))
                {
                    if (call.Args.Count > condition && !Truth(Eval(call.Args[condition], new Context { Row = cell.Row.Index, HostRow = cell.Row.Index }, false)))
                        continue;
                    if (name == "LOCK") table.ControlLockCells.Add(cell);
                    else if (name == "WARNING") table.ControlWarningCells.Add(cell);
                    else if (name == "REMIND") table.ControlRemindCells.Add(cell);
                    else if (name == "FORECOLOR") table.ControlForeColorCells[cell] = color;
                    else table.ControlBackColorCells[cell] = color;
                }
            }
        }

        #endregion

        #region References

        private Target Resolve(Reference r)
        {
            Target t;
            if (!_targets.TryGetValue(r, out t))
                _targets[r] = t = Resolve(r, Env?.HostTable, Env?.Resolver);
            return t;
        }

        /// <summary>
        /// What a reference points at; display names are looked up in host unless {table} names
        /// another table.
        /// </summary>
        private static Target Resolve(Reference r, Table host, FormulaReferenceResolver resolver)
        {
            var t = new Target();
            if (r.Ids != null)
            {
                t.Table = host != null && host.Id == r.TableId ? host : resolver?.GetTable(r.TableId);
                if (t.Table != null && (r.Kind == 2 || r.Kind == 4))
                    t.Column = t.Table.Columns.GetById(r.Ids[0]);
                else if (t.Table != null)
                {
                    t.Cell = t.Table.GetCellById(r.Ids[0]);
                    t.Cell2 = r.Kind == 3 ? t.Table.GetCellById(r.Ids[1]) : null;
                }
            }
            else
            {
                t.Table = r.TableName == null ? host : resolver?.GetTable(r.TableName);
                if (t.Table != null)
                {
                    var column = t.Table.Columns.FirstOrDefault(c => c.GetUniqueFormulaName() == r.Names[0]);
                    if (r.Kind == 2 || r.Kind == 4)
                        t.Column = column;
                    else
                    {
                        t.Cell = CellAt(t.Table, r.Rows[0] - 1, column?.Index ?? -1);
                        if (r.Kind == 3)
                            t.Cell2 = CellAt(t.Table, r.Rows[1] - 1, t.Table.Columns.FirstOrDefault(c => c.GetUniqueFormulaName() == r.Names[1])?.Index ?? -1);
                    }
                }
            }
            if (t.Table == null || (t.Column == null && t.Cell == null) || (r.Kind == 3 && t.Cell2 == null))
                throw new FormulaBadReferenceException("引用不存在：" + r.Raw);
            t.Column = t.Column ?? t.Cell.Column;
            return t;
        }

        private static Cell CellAt(Table table, int row, int col)
        {
            return row >= 0 && row < table.Rows.Count && col >= 0 && col < table.Columns.Count ? table[row, col] : null;
        }

        private static string StoredText(int kind, Target t)
        {
            if (kind == 2 || kind == 4)
                return "[" + kind + ":" + t.Table.Id + ":" + t.Column.Id + "]";
            return "[" + kind + ":" + t.Table.Id + ":" + t.Cell.Id + (kind == 3 ? ":" + t.Cell2.Id : "") + "]";
        }

        private static string DisplayText(int kind, Target t, Table host)
        {
            string prefix = t.Table == host ? string.Empty : "{" + t.Table.GetCanonicalName() + "}";
            Func<Cell, string> cell = c => c.Column.GetUniqueFormulaName() + "," + (c.Row.Index + 1);
            if (kind == 2 || kind == 4)
                return prefix + "[" + t.Column.GetUniqueFormulaName() + (kind == 4 ? ",*]" : "]");
            return prefix + "[" + cell(t.Cell) + (kind == 3 ? ":" + cell(t.Cell2) : "") + "]";
        }

        /// <summary>
        /// The ids of the tables the formula refers to by id.
        /// </summary>
        public HashSet<Id64> GetReferredTableIds()
        {
            return new HashSet<Id64>(References(Root).Where(r => r.Ids != null).Select(r => r.TableId));
        }

        internal static IEnumerable<Reference> References(Node n)
        {
            if (n.Ref != null)
                yield return n.Ref;
            foreach (var child in n.Args)
                foreach (var r in References(child))
                    yield return r;
        }

        private static IEnumerable<Node> Calls(Node n)
        {
            return (n.Kind == 'c' ? new[] { n } : Enumerable.Empty<Node>()).Concat(n.Args.SelectMany(Calls));
        }

        private bool Calls(params string[] names)
        {
            return Calls(Root).Any(c => names.Any(name => string.Equals(c.Text, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Refuses a formula that calls a function the engine does not have
        /// (FunctionInfo.AllFunctionInfos), with the message its evaluation would give.
        /// </summary>
        /// <exception cref="FormulaNotApplicableException">The formula calls an unknown function.</exception>
        public void CheckFunctions()
        {
            var unknown = Calls(Root).FirstOrDefault(c => !FunctionInfo.AllFunctionInfos.Any(f => string.Equals(f.Name, c.Text, StringComparison.OrdinalIgnoreCase)));
            if (unknown != null)
                throw new FormulaNotApplicableException("不支持的函数：" + unknown.Text);
        }

        /// <summary>
        /// Whether a drop-down list formula offers free input (InputList).
        /// </summary>
        public bool HasInputList()
        {
            return Calls("InputList");
        }

        /// <summary>
        /// Whether the formula uses the cross table function (LqCrossTable, CrossTable).
        /// </summary>
        public bool HasLqCrossTable()
        {
            return Calls("LqCrossTable", "CrossTable");
        }

        /// <summary>
        /// Whether PatternMatchBatch can spread the formula over other tables: it uses Distinct,
        /// DistinctUp, DistinctDown, VLookup or SumIf.
        /// </summary>
        public bool CanPatternMatchBatch()
        {
            return Calls("Distinct", "DistinctUp", "DistinctDown", "VLookup", "SumIf");
        }

        #endregion

        #region Display and rewriting

        private string Text(Node n, Action<Reference, StringBuilder> writeReference)
        {
            var sb = new StringBuilder();
            Emit(n, sb, writeReference);
            return sb.ToString();
        }

        private static void Emit(Node n, StringBuilder sb, Action<Reference, StringBuilder> writeReference)
        {
            switch (n.Kind)
            {
                case 'n': sb.Append(n.Text); break;
                case 's': sb.Append('"').Append(n.Text.Replace("\"", "\"\"")).Append('"'); break;
                case 'r': writeReference(n.Ref, sb); break;
                case 't': sb.Append('{').Append(n.Text).Append('}'); break;
                case 'u': sb.Append('-'); Emit(n.Args[0], sb, writeReference); break;
                case 'p': sb.Append('('); Emit(n.Args[0], sb, writeReference); sb.Append(')'); break;
                case 'b':
                    Emit(n.Args[0], sb, writeReference);
                    sb.Append(n.Text.Length > 2 || n.Text == "OR" ? " " + n.Text + " " : n.Text);
                    Emit(n.Args[1], sb, writeReference);
                    break;
                default:
                    if (n.Kind == 'c')
                        sb.Append(n.Text).Append('(');
                    for (int i = 0; i < n.Args.Count; i++)
                    {
                        if (i > 0)
                            sb.Append(n.Kind == 'c' ? "," : ";");
                        Emit(n.Args[i], sb, writeReference);
                    }
                    if (n.Kind == 'c')
                        sb.Append(')');
                    break;
            }
        }

        private static void Raw(Reference r, StringBuilder sb)
        {
            sb.Append(r.Raw);
        }

        /// <summary>
        /// The formula as the user reads it: references by column name and 1-based row, with
        /// {table} before those to other tables than hostTable. A reference that no longer
        /// resolves is shown as stored.
        /// </summary>
        public string GetDisplayString(FormulaReferenceResolver resolver, Table hostTable)
        {
            return Text(Root, (r, sb) => sb.Append(TryDisplay(r, resolver, hostTable) ?? r.Raw));
        }

        /// <summary>
        /// The display string of a ledger collect formula: references to the balance and voucher
        /// virtual tables show as {科目余额表}[列] and {凭证表}[列].
        /// </summary>
        /// <param name="setting">The editor's virtual table setting; the virtual tables are fixed, so it is not read.</param>
        public string GetDisplayStringLedgerCollectFormula(FormulaReferenceResolver resolver, Table hostTable, object setting = null)
        {
            return Text(Root, (r, sb) =>
            {
                var virtualTable = r.Ids == null ? null
                    : r.TableId == BalanceVirtualTableBuilder.BalanceVirtualTableId ? BalanceVirtualTableBuilder.GetEmtpyTable()
                    : r.TableId == VoucherVirtualTableBuilder.VoucherVirtualTableId ? VoucherVirtualTableBuilder.GetEmtpyTable() : null;
                long col = r.Ids?[0].Value ?? -1;
                if (virtualTable != null && col >= 0 && col < virtualTable.Columns.Count)
                    sb.Append("{" + virtualTable.Name + "}[" + virtualTable.Columns[(int)col].Caption + "]");
                else
                    sb.Append(TryDisplay(r, resolver, hostTable) ?? r.Raw);
            });
        }

        /// <summary>
        /// The display string cut at its references, for a tooltip that links each reference to
        /// what it points at: the segments, and the text after the last reference.
        /// </summary>
        /// <param name="hostTable">References to other tables show their table name; null: Env's table.</param>
        /// <param name="validationResult">The check the formula belongs to; the segments come from the formula alone.</param>
        public Tuple<List<TooltipListener.FormulaTooltipSegment>, string> GetFormulaTooltipSegments(FormulaReferenceResolver resolver, Table hostTable = null, object validationResult = null)
        {
            hostTable = hostTable ?? Env?.HostTable;
            var listener = new TooltipListener();
            var text = Text(Root, (r, sb) =>
            {
                Target t = null;
                try { t = Resolve(r, hostTable, resolver); }
                catch (FormulaBadReferenceException) { }
                listener.OnReference(sb, t == null ? r.Raw : DisplayText(r.Kind, t, hostTable),
                    t == null ? null : r.Kind == 2 || r.Kind == 4 ? (object)t.Column : t.Cell);
            });
            return Tuple.Create(listener.Segments, listener.GetTail(text));
        }

        private static string TryDisplay(Reference r, FormulaReferenceResolver resolver, Table hostTable)
        {
            try
            {
                return DisplayText(r.Kind, Resolve(r, hostTable, resolver), hostTable);
            }
            catch (FormulaBadReferenceException)
            {
                return null;
            }
        }

        /// <summary>
        /// The formula in its stored form (references by id), the display form resolved against
        /// hostTable; what the formula editor keeps.
        /// </summary>
        public string ToStoredFormula(FormulaReferenceResolver resolver, Table hostTable)
        {
            return Text(Root, (r, sb) => sb.Append(StoredText(r.Kind, Resolve(r, hostTable, resolver))));
        }

        /// <summary>
        /// The formula of src as pasted into dst: its references into src's table move by the
        /// rows and columns from src to dst (Excel's relative references); others stay.
        /// </summary>
        /// <exception cref="FormulaBadReferenceException">A moved reference falls outside the table.</exception>
        public string PasteFormula(FormulaReferenceResolver resolver, Cell src, Cell dst)
        {
            return Shift(resolver, src.Table, dst.Table, dst.Row.Index - src.Row.Index, dst.Column.Index - src.Column.Index);
        }

        public string PasteHeaderCellFormula(FormulaReferenceResolver resolver, Cell src, Cell dst)
        {
            return Shift(resolver, src.Table, dst.Table, dst.Row.Index - src.Row.Index, dst.Column.Index - src.Column.Index);
        }

        public string PasteColumnFormula(FormulaReferenceResolver resolver, Column src, Column dst)
        {
            return Shift(resolver, src.Table, dst.Table, 0, dst.Index - src.Index);
        }

        private string Shift(FormulaReferenceResolver resolver, Table from, Table to, int rows, int cols)
        {
            return Text(Root, (r, sb) =>
            {
                if (r.Ids != null && r.TableId != from.Id)
                {
                    sb.Append(r.Raw);
                    return;
                }
                var t = Resolve(r, from, resolver);
                if (t.Table == from)
                {
                    var moved = new Target { Table = to };
                    if (r.Kind == 2 || r.Kind == 4)
                        moved.Column = t.Column.Index + cols >= 0 && t.Column.Index + cols < to.Columns.Count ? to.Columns[t.Column.Index + cols] : null;
                    else
                    {
                        moved.Cell = CellAt(to, t.Cell.Row.Index + rows, t.Cell.Column.Index + cols);
                        moved.Cell2 = r.Kind == 3 ? CellAt(to, t.Cell2.Row.Index + rows, t.Cell2.Column.Index + cols) : null;
                    }
                    if ((moved.Column == null && moved.Cell == null) || (r.Kind == 3 && moved.Cell2 == null))
                        throw new FormulaBadReferenceException("粘贴后的引用超出了表格：" + r.Raw);
                    t = moved;
                }
                sb.Append(StoredText(r.Kind, t));
            });
        }

        /// <summary>
        /// A Distinct column formula with the column added to its arguments.
        /// </summary>
        /// <exception cref="FormulaNotApplicableException">The formula is not a Distinct.</exception>
        public string PasteDistinct(Column srcCol)
        {
            return AppendArgument("Distinct", "[2:" + srcCol.Table.Id + ":" + srcCol.Id + "]");
        }

        /// <summary>
        /// A DistinctF column formula with the filter conditions and their column added.
        /// </summary>
        public string PasteFilter(string filterArguments)
        {
            return AppendArgument("DistinctF", filterArguments);
        }

        private string AppendArgument(string function, string arguments)
        {
            var call = Unwrap(Root);
            if (call.Kind != 'c' || !string.Equals(call.Text, function, StringComparison.OrdinalIgnoreCase))
                throw new FormulaNotApplicableException("目标列的列公式不是" + function + "公式，不能追加粘贴。");
            return call.Text + "(" + string.Join(",", call.Args.Select(a => Text(a, Raw)).Concat(new[] { arguments })) + ")";
        }

        /// <summary>
        /// Spreads a column formula that reads another table over more tables: each table gets a
        /// copy with the references to that table turned to the same-named columns (and cells) of
        /// the new table; Distinct copies join as arguments of one Distinct, others are added. A
        /// table without all the columns is left out. Null when nothing could be spread.
        /// </summary>
        public string PatternMatchBatch(FormulaReferenceResolver resolver, Table hostTable, IEnumerable<Table> tables)
        {
            var source = References(Root).Where(r => r.Ids != null && r.TableId != hostTable.Id).Select(r => resolver.GetTable(r.TableId)).FirstOrDefault(t => t != null);
            if (source == null)
                return null;
            var call = Unwrap(Root);
            bool distinct = call.Kind == 'c' && call.Text.StartsWith("Distinct", StringComparison.OrdinalIgnoreCase);
            Func<Action<Reference, StringBuilder>, string> body = write => distinct ? string.Join(",", call.Args.Select(a => Text(a, write))) : Text(Root, write);
            var parts = new List<string> { body(Raw) };
            foreach (var table in tables.Where(t => t != null && t != source && t != hostTable))
            {
                try
                {
                    parts.Add(body((r, sb) =>
                    {
                        var t = r.Ids != null && r.TableId == source.Id ? Resolve(r, source, resolver) : null;
                        if (t == null)
                        {
                            sb.Append(r.Raw);
                            return;
                        }
                        var moved = new Target { Table = table, Column = table.Columns.FirstOrDefault(c => c.GetUniqueFormulaName() == t.Column.GetUniqueFormulaName()) };
                        if (r.Kind != 2 && r.Kind != 4)
                        {
                            moved.Cell = CellAt(table, t.Cell.Row.Index, moved.Column?.Index ?? -1);
                            moved.Cell2 = r.Kind == 3 ? CellAt(table, t.Cell2.Row.Index, table.Columns.FirstOrDefault(c => c.GetUniqueFormulaName() == t.Cell2.Column.GetUniqueFormulaName())?.Index ?? -1) : null;
                        }
                        if (moved.Column == null || (r.Kind != 2 && r.Kind != 4 && moved.Cell == null) || (r.Kind == 3 && moved.Cell2 == null))
                            throw new FormulaBadReferenceException(table.GetCanonicalName() + " 没有对应的列");
                        sb.Append(StoredText(r.Kind, moved));
                    }));
                }
                catch (FormulaBadReferenceException)
                {
                }
            }
            if (parts.Count == 1)
                return null;
            return distinct ? call.Text + "(" + string.Join(",", parts) + ")" : "(" + string.Join(")+(", parts) + ")";
        }

        private static Node Unwrap(Node n)
        {
            while (n.Kind == 'p')
                n = n.Args[0];
            return n;
        }

        #endregion

        #region Parsing

        /// <summary>
        /// A node of a parsed formula. Kind: n number, s text, u minus, b binary operator (Text),
        /// p parentheses, c function call (Text the name), r reference, t table (Text its name),
        /// ';' statements.
        /// </summary>
        internal sealed class Node
        {
            public char Kind;
            public string Text;
            public Reference Ref;
            public readonly List<Node> Args = new List<Node>();

            public Node(char kind, string text = null, params Node[] args)
            {
                Kind = kind;
                Text = text;
                Args.AddRange(args);
            }
        }

        /// <summary>
        /// A reference as written: by ids (Ids set) or by names (Names and 1-based Rows, 0 for no
        /// row; TableName null for the host table). Kind as in the class summary.
        /// </summary>
        internal sealed class Reference
        {
            public int Kind;
            public Id64 TableId;
            public Id64[] Ids;
            public string TableName;
            public string[] Names;
            public int[] Rows;
            public string Raw;
        }

        private sealed class Target
        {
            public Table Table;
            public Column Column;
            public Cell Cell;
            public Cell Cell2;
        }

        /// <summary>
        /// Row: the row a column reference is read at (SUMIF and VLOOKUP move it over the column's rows);
        /// HostRow: the formula's own row, for [列,*].
        /// </summary>
        private sealed class Context
        {
            public int Row;
            public int HostRow;
            public LedgerVirtualTableEvalContext Ledger;
            public Id64 BalanceId;
            public Id64 VoucherId;

            public Context At(int row)
            {
                var x = (Context)MemberwiseClone();
                x.Row = row;
                return x;
            }
        }

        private sealed class Parser
        {
            private readonly string _s;
            private int _p;

            public Parser(string s)
            {
                _s = s;
            }

            public Node Parse()
            {
                var statements = new Node(';');
                do
                {
                    statements.Args.Add(Expr());
                } while (Eat(";"));
                Skip();
                if (_p < _s.Length)
                    throw Error("多余的字符");
                return statements.Args.Count == 1 ? statements.Args[0] : statements;
            }

            private Node Expr()
            {
                return Binary(And, "OR");
            }

            private Node And()
            {
                return Binary(Compare, "AND");
            }

            private Node Compare()
            {
                return Binary(Concat, "<=", ">=", "<>", "=", "<", ">");
            }

            private Node Concat()
            {
                return Binary(Sum, "&");
            }

            private Node Sum()
            {
                return Binary(Product, "+", "-");
            }

            private Node Product()
            {
                return Binary(Unary, "*", "/");
            }

            private Node Binary(Func<Node> operand, params string[] ops)
            {
                var left = operand();
                string op;
                while ((op = ops.FirstOrDefault(Eat)) != null)
                    left = new Node('b', op, left, operand());
                return left;
            }

            private Node Unary()
            {
                return Eat("-") ? new Node('u', null, Unary()) : Primary();
            }

            private Node Primary()
            {
                Skip();
                if (_p >= _s.Length)
                    throw Error("公式不完整");
                char ch = _s[_p];
                int start = _p;
                if (char.IsDigit(ch) || ch == '.')
                {
                    while (_p < _s.Length && (char.IsDigit(_s[_p]) || _s[_p] == '.'))
                        _p++;
                    double number;
                    if (!double.TryParse(_s.Substring(start, _p - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        throw Error("数字格式不对");
                    return new Node('n', _s.Substring(start, _p - start));
                }
                if (ch == '"')
                {
                    var text = new StringBuilder();
                    for (_p++; ; _p++)
                    {
                        if (_p >= _s.Length)
                            throw Error("文本缺少结束的引号");
                        if (_s[_p] == '"' && (_p + 1 >= _s.Length || _s[_p + 1] != '"'))
                            break;
                        if (_s[_p] == '"')
                            _p++;
                        text.Append(_s[_p]);
                    }
                    _p++;
                    return new Node('s', text.ToString());
                }
                if (Eat("("))
                {
                    var inner = Expr();
                    Expect(")");
                    return new Node('p', null, inner);
                }
                if (ch == '{' || ch == '[')
                    return ReferenceNode();
                if (char.IsLetter(ch) || ch == '_')
                {
                    while (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '_' || _s[_p] == '.'))
                        _p++;
                    var call = new Node('c', _s.Substring(start, _p - start));
                    Expect("(");
                    if (!Eat(")"))
                    {
                        do
                        {
                            call.Args.Add(Expr());
                        } while (Eat(","));
                        Expect(")");
                    }
                    return call;
                }
                throw Error("无法识别的字符“" + ch + "”");
            }

            private Node ReferenceNode()
            {
                int start = _p;
                string table = null;
                if (_s[_p] == '{')
                {
                    int end = _s.IndexOf('}', _p);
                    if (end < 0)
                        throw Error("表名缺少 }");
                    table = _s.Substring(_p + 1, end - _p - 1).Trim();
                    _p = end + 1;
                    Skip();
                    if (_p >= _s.Length || _s[_p] != '[')
                        return new Node('t', table);
                }
                Expect("[");
                int close = _s.IndexOf(']', _p);
                if (close < 0)
                    throw Error("引用缺少 ]");
                var body = _s.Substring(_p, close - _p);
                _p = close + 1;
                var r = new Reference { Raw = _s.Substring(start, _p - start), TableName = table };
                var parts = body.Split(':');
                int kind;
                if (table == null && parts.Length >= 3 && body.Length > 1 && body[1] == ':' && int.TryParse(parts[0], out kind))
                {
                    long[] ids = new long[parts.Length - 1];
                    if ((kind == 3 ? 4 : 3) != parts.Length || !(kind >= 1 && kind <= 4 || kind == 6)
                        || !parts.Skip(1).Select((p, i) => long.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out ids[i])).All(ok => ok))
                        throw Error("引用格式不对：" + r.Raw);
                    r.Kind = kind;
                    r.TableId = new Id64(ids[0]);
                    r.Ids = ids.Skip(1).Select(id => new Id64(id)).ToArray();
                    return new Node('r') { Ref = r };
                }
                r.Kind = parts.Length == 2 ? 3 : 2;
                r.Names = new string[parts.Length];
                r.Rows = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    int comma = parts[i].LastIndexOf(',');
                    var suffix = comma < 0 ? null : parts[i].Substring(comma + 1).Trim();
                    int row;
                    if (suffix == "*" && parts.Length == 1)
                        r.Kind = 4;
                    else if (suffix != null && int.TryParse(suffix, out row) && row > 0)
                    {
                        r.Rows[i] = row;
                        r.Kind = parts.Length == 1 ? 1 : 3;
                    }
                    else if (parts.Length > 1)
                        throw Error("区域的两端须是单元格：" + r.Raw);
                    else
                        comma = -1;
                    r.Names[i] = (comma < 0 ? parts[i] : parts[i].Substring(0, comma)).Trim();
                    if (parts.Length > 2 || r.Names[i].Length == 0)
                        throw Error("引用格式不对：" + r.Raw);
                }
                return new Node('r') { Ref = r };
            }

            private void Skip()
            {
                while (_p < _s.Length && char.IsWhiteSpace(_s[_p]))
                    _p++;
            }

            /// <summary>
            /// Takes the token if it comes next; a word (AND, OR) only when no letter follows.
            /// </summary>
            private bool Eat(string token)
            {
                Skip();
                if (string.Compare(_s, _p, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
                int end = _p + token.Length;
                if (char.IsLetter(token[0]) && end < _s.Length && (char.IsLetterOrDigit(_s[end]) || _s[end] == '_'))
                    return false;
                _p = end;
                return true;
            }

            private void Expect(string token)
            {
                if (!Eat(token))
                    throw Error("缺少“" + token + "”");
            }

            private FormulaSyntaxException Error(string message)
            {
                return new FormulaSyntaxException(message + "（第 " + (_p + 1) + " 个字符）");
            }
        }

        #endregion
    }
}
