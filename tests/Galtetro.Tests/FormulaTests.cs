/*
 * Exercises the formula engine without a window. Each test instance points Project.DataFolder at a
 * fresh temp folder and creates an empty project there. Formulas are evaluated alone or against
 * tables added to that project, through a resolver that maps between display names and stored ids.
 * Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using Galtetro.Model;
using Xunit;

namespace Galtetro.Tests
{
    public class FormulaTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-formula-" + Guid.NewGuid().ToString("N"));
        private readonly Project _project;
        private readonly FormulaReferenceModelResolver _resolver;

        public FormulaTests()
        {
            // DataFolder and User.Current are static, so each instance sets them before creating
            // its project.
            Project.DataFolder = _folder;
            User.Current = null;
            _project = Project.Create("p");
            _resolver = new FormulaReferenceModelResolver(_project);
            // The static evaluator cache is cleared so that no entry from another test is reused.
            FormulaEvaluator.ClearCache();
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private Table NewTable(int rows, int cols)
        {
            // Each call adds a table named t with code T-1; every test here adds only one.
            var table = _project.Root.AddTable("t", "T-1").Table;
            table.Columns.Append(cols);
            table.Rows.Append(rows);
            return table;
        }

        private static object Eval(string formula)
        {
            return new FormulaEvaluator(formula).EvaluateToOperand().Evaluate();
        }

        [Fact]
        public void ArithmeticFollowsPrecedenceAndComparisonsDriveIf()
        {
            // 1+6-(2)/2 = 6, because * and / bind tighter than + and -.
            Assert.Equal(6.0, Eval("1+2*3-(4-2)/2"));
            Assert.Equal(-3.0, Eval("-(1+2)"));
            // 6>5 and 1<>2 both hold, so IF returns its second argument.
            Assert.Equal("是", Eval("IF(2*3>5 AND 1<>2,\"是\",\"否\")"));
            // Inside a string literal, two quotes stand for one, so the first operand is a
            // followed by a quote, and & appends b.
            Assert.Equal("a\"b", Eval("\"a\"\"\"&\"b\""));
            // Text times a number raises a type mismatch instead of being converted.
            Assert.Throws<FormulaTypeMismatchException>(() => Eval("\"a\"*2"));
        }

        [Fact]
        public void AColumnFormulaFillsEachRowAndTheTotalRowSumsIt()
        {
            var table = NewTable(3, 3);
            table.Columns[0].UpdateCaption("单价");
            table.Columns[1].UpdateCaption("数量");
            for (int r = 0; r < 3; r++)
            {
                table[r, 0].UpdateValue(r + 1.0);
                table[r, 1].UpdateValue(10.0);
            }
            var formula = new FormulaEvaluator("[单价]*[数量]").ToStoredFormula(_resolver, table);
            // The stored form [2:table:column] replaces each caption with the table and column
            // ids.
            Assert.Equal("[2:" + table.Id + ":" + table.Columns[0].Id + "]*[2:" + table.Id + ":" + table.Columns[1].Id + "]", formula);
            table.Columns[2].UpdateFormula(formula);

            table.TryApplyFormula(true);
            // Each row multiplies a price of r+1 by 10, giving 10, 20 and 30.
            Assert.Equal(new object[] { 10.0, 20.0, 30.0 }, Enumerable.Range(0, 3).Select(r => table[r, 2].Value));

            // A total row is appended, with the label 合计 in column 0 and sums elsewhere: 3×10 = 30
            // and 10+20+30 = 60.
            table.SumColumns(table.Columns[0]);
            Assert.Equal(4, table.Rows.Count);
            Assert.Equal("合计", table[3, 0].Value);
            Assert.Equal(30.0, table[3, 1].Value);
            Assert.Equal(60.0, table[3, 2].Value);
            // The total cell holds a formula, which shows by caption as Sum([数量]).
            Assert.Equal("Sum([数量])", new FormulaEvaluator(table[3, 1].Formula).GetDisplayString(_resolver, table));
        }

        [Fact]
        public void SumIfReadsItsConditionAtEachSummedRow()
        {
            var table = NewTable(3, 2);
            var groups = new[] { "x", "y", "x" };
            for (int r = 0; r < 3; r++)
            {
                table[r, 0].UpdateValue(groups[r]);
                table[r, 1].UpdateValue(Math.Pow(2, r));
            }
            // [2:table:column] names a column and [1:table:cell] a single cell, here row 0 of the
            // group column.
            var formula = string.Format("SumIf([2:{0}:{1}]=[1:{0}:{2}],[2:{0}:{3}])", table.Id, table.Columns[0].Id, table[0, 0].Id, table.Columns[1].Id);
            var evaluator = new FormulaEvaluator(formula) { Env = new FormulaEvaluationEnvironment { HostTable = table, Resolver = _resolver } };
            // Rows 0 and 2 hold x, like row 0, so the sum is 2^0 + 2^2 = 1 + 4 = 5.
            Assert.Equal(5.0, evaluator.EvaluateToOperand().Evaluate());
        }

        [Fact]
        public void ABrokenFormulaRaisesASyntaxError()
        {
            // Syntax errors throw in the constructor, before any evaluation.
            Assert.Throws<FormulaSyntaxException>(() => new FormulaEvaluator("1+*2"));
            Assert.Throws<FormulaSyntaxException>(() => new FormulaEvaluator("Sum(1,2"));
            Assert.Throws<FormulaSyntaxException>(() => new FormulaEvaluator("\"text"));
            Assert.Throws<FormulaSyntaxException>(() => new FormulaEvaluator("[A,1:B]"));
        }

        [Fact]
        public void APastedFormulaMovesItsReferencesByTheOffset()
        {
            var table = NewTable(3, 2);
            table[0, 1].UpdateFormula("[1:" + table.Id + ":" + table[0, 0].Id + "]*2");
            var evaluator = new FormulaEvaluator(table[0, 1].Formula);

            // Pasting from row 0 to row 2 moves the cell reference down two rows, to row 2's cell
            // id, which displays as [A,3].
            var pasted = evaluator.PasteFormula(_resolver, table[0, 1], table[2, 1]);
            Assert.Equal("[1:" + table.Id + ":" + table[2, 0].Id + "]*2", pasted);
            Assert.Equal("[A,3]*2", new FormulaEvaluator(pasted).GetDisplayString(_resolver, table));
            // Pasting one column left would move the reference left of column 0, so it throws.
            Assert.Throws<FormulaBadReferenceException>(() => evaluator.PasteFormula(_resolver, table[0, 1], table[0, 0]));
        }
    }
}
