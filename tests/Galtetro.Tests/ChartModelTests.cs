/*
 * Checks the chart model against projects kept in a fresh temporary Project.DataFolder, which
 * Dispose deletes. A dashboard saved with its project must read back with its page, card order,
 * card fields and ids. A copied card must get its own id, and a card converted to another type
 * must keep its formula, size and what fits of its labels. Card formulas must evaluate against the
 * sample project's data into tables, cross tables and trees, and read another card's selection
 * through a callback.
 */
using System;
using System.IO;
using System.Linq;
using Galtetro.Model;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartModelTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-chart-" + Guid.NewGuid().ToString("N"));

        public ChartModelTests()
        {
            Project.DataFolder = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void ADashboardIsSavedWithItsProjectAndReadBack()
        {
            var project = Project.Create("看板");
            var chart = project.Root.AddChart("销售看板").Chart;
            var page = new ChartPage { PageName = "第一页", PageTitle = "销售" };
            chart.AddPage(page);
            chart.AddChartCard(page, new ChartCard_ZhuXingTu { DataSourceFormula = "=Table(A-2)", LocationX = 4, Width = 6, LegendPosition = ChartLegendPosition.Bottom });
            chart.AddChartCard(page, new ChartCard_AnNiuZu { ChartName = "客户", ButtonWidth = 80 });
            // The first save writes the project with the page and its first two cards.
            project.Save();

            // Only the chart is saved this time, and the next read must still see the new
            // last-shown page.
            chart.LastShowingChartPageGuid = page.PageGuid;
            chart.Save();
            // Each call opens the project again by its Id, takes the root's only child as the
            // chart node and loads its chart, so every read reflects what has been saved so far.
            Func<Chart> read = () => ((TreeChartNode)Project.Open(project.Id).Root.Children.Single()).Chart.LoadAndReturn();
            Assert.Equal(page.PageGuid, read().LastShowingChartPageGuid);
            // A third card added after the chart-only save must appear once the project is saved
            // again.
            chart.AddChartCard(page, new ChartCard_ZhiBiaoKa());
            project.Save();

            var readChart = read();
            Assert.False(readChart.IsCorrupted);
            var readPage = readChart.PageList.Single();
            Assert.Equal(page.PageGuid, readPage.PageGuid);
            // Card types must come back in the order the cards were added.
            Assert.Equal(new[] { ChartCardType.ZhuXingTu, ChartCardType.AnNiuZu, ChartCardType.ZhiBiaoKa }, readPage.CardList.Select(c => c.ChartCardType).ToArray());
            var column = (ChartCard_ZhuXingTu)readPage.CardList[0];
            // Comparing two object arrays checks five fields in one assertion; the Id read back
            // must equal the original card's Id.
            Assert.Equal(new object[] { "=Table(A-2)", 4, 6, ChartLegendPosition.Bottom, page.CardList[0].Id },
                new object[] { column.DataSourceFormula, column.LocationX, column.Width, column.LegendPosition, column.Id });
            Assert.Equal("客户", readPage.CardList[1].GetChartName());
        }

        [Fact]
        public void APastedCopyGetsAnIdOfItsOwnAndAConvertedCardKeepsItsData()
        {
            var chart = Project.Create("看板").Root.AddChart("看板").Chart;
            var page = new ChartPage();
            chart.AddPage(page);
            var pie = new ChartCard_BingTu { DataSourceFormula = "=Table(A-1)", Height = 3, DataLabelContent = ChartDataLabelContent.CategoryName | ChartDataLabelContent.ValuePercent };
            chart.AddChartCard(page, pie);
            // The clone goes onto the same page, and once it is added the two cards' ids must
            // differ.
            chart.AddChartCard(page, pie.Clone());
            Assert.NotEqual(page.CardList[0].Id, page.CardList[1].Id);

            // Converting the pie with ChartCardType.柱形图 must yield a ChartCard_ZhuXingTu that
            // keeps the formula and Height 3.
            var column = (ChartCard_ZhuXingTu)pie.ConvertToOtherChartType(ChartCardType.柱形图);
            Assert.Equal("=Table(A-1)", column.DataSourceFormula);
            Assert.Equal(3, column.Height);
            // From CategoryName | ValuePercent, only CategoryName may remain once any
            // PercentageOfWhole flag is removed, so ValuePercent does not carry over as it is.
            Assert.Equal(ChartDataLabelContent.CategoryName, column.DataLabelContent.RemoveFlag(ChartDataLabelContent.PercentageOfWhole));
            var formulas = new System.Collections.Generic.List<string>();
            // GetAllFormulas fills the given list; the data source formula must be the only one
            // collected.
            column.GetAllFormulas(formulas);
            Assert.Equal(new[] { "=Table(A-1)" }, formulas);
        }

        [Fact]
        public void ACardsFormulaGivesTablesOrATreeOfColumnsAndReadsAnotherCardsSelection()
        {
            var project = SampleProject.EnsureCreated();
            // The resolver reads the sample project's data; the callback answers a chart input
            // name with that name plus a fixed suffix, which GetValue returns below.
            var env = new FormulaEvaluationEnvironment { Resolver = new FormulaReferenceModelResolver(project), GetChartInputValueCallback = name => new StringOperand(name + "的选择") };
            // Evaluates a formula in this environment and casts the result to a table.
            Func<string, DataTableOperand> table = f => (DataTableOperand)new FormulaEvaluator(f) { Env = env }.EvaluateOnChart();

            var rows = table("Table({销售明细}[客户],{销售明细}[数量])");
            // Table gives one column per reference, named after the referenced column.
            Assert.Equal(new[] { "客户", "数量" }, new[] { rows.GetColumnName(0), rows.GetColumnName(1) });
            Assert.Equal(new object[] { "华东商贸", 120.0 }, new[] { rows.GetCellValue(1, 0).Evaluate(), rows.GetCellValue(1, 1).Evaluate() });
            var summary = table("TableH({销售明细}[客户],{销售明细}[数量])");
            // TableH gives one row per customer with quantities summed; the 124 for 华东商贸 is the
            // 120 and 4 in its cross-table row below.
            Assert.Equal(new object[] { "北方文化", 300.0, "华东商贸", 124.0 }, new[] { summary.GetCellValue(0, 0), summary.GetCellValue(0, 1), summary.GetCellValue(1, 0), summary.GetCellValue(1, 1) }.Select(v => v.Evaluate()));
            var cross = table("TableCross({销售明细}[客户],{销售明细}[产品],{销售明细}[数量])");
            Assert.Equal(new[] { "客户", "签字笔", "笔记本", "台灯" }, Enumerable.Range(0, cross.ColsCount).Select(cross.GetColumnName));
            // A customer with no quantity for a product gets 0.0 there, as 华东商贸 does for 签字笔.
            Assert.Equal(new object[] { "华东商贸", 0.0, 120.0, 4.0 }, Enumerable.Range(0, 4).Select(c => cross.GetCellValue(1, c).Evaluate()));
            // The roots are customers and their children are products: 华东商贸 gets only 笔记本 and 台灯,
            // the two products with quantities in its cross row.
            var tree = (TreeListOperand)new FormulaEvaluator("TreeList({销售明细}[产品],{销售明细}[客户],{销售明细}[产品])") { Env = env }.EvaluateOnChart();
            Assert.Equal(new[] { "北方文化", "华东商贸" }, tree.Roots.Select(r => r.Text));
            Assert.Equal(new object[] { "笔记本", "台灯" }, tree.Roots[1].Children.Select(c => c.Value.Evaluate()));
            Assert.Equal("地区的选择", new FormulaEvaluator("GetValue(\"地区\")") { Env = env }.EvaluateOnChart().Evaluate());
            // With no environment set, GetReferencesChart still lists the chart name that GetValue
            // reads.
            Assert.Equal(new[] { "地区" }, new FormulaEvaluator("IF(GetValue(\"地区\")=\"华东\",1,2)").GetReferencesChart().ChartNameReferences);
            // Evaluated without an environment, reading a chart input throws
            // FormulaNotApplicableException.
            Assert.Throws<FormulaNotApplicableException>(() => new FormulaEvaluator("GetValue(\"地区\")").EvaluateOnChart());
        }
    }
}
