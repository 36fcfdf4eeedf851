/*
 * Checks that the list chart renderer fills a grid list control with each distinct value of the
 * table's first column. The card's data source formula and the fill setting both reach the
 * renderer as lambdas passed to GetChartRenderSetting. Render then builds the list from that
 * setting and selects its first row.
 */
using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ListChartTests
    {
        [Fact]
        public void TheListShowsEachValueOfTheFirstColumnOnceInTheOrderAsked()
        {
            // The first column holds 3, 10, 3 and 2, so the duplicate 3 must be listed once and
            // the list has three rows, not four.
            var table = new DataTableOperand(new[] { "数量", "名称" }, new List<Operand[]>
            {
                new Operand[] { new NumberOperand(3), new StringOperand("甲") },
                new Operand[] { new NumberOperand(10), new StringOperand("乙") },
                new Operand[] { new NumberOperand(3), new StringOperand("丙") },
                new Operand[] { new NumberOperand(2), new StringOperand("丁") },
            });
            var card = new ChartCard_LieBiaoKuang { DataSourceFormula = "Table()" };
            var renderer = new ChartRender_List();
            // The table is returned only for the formula "Table()", and null for any other
            // formula. Every formula gets the same fill setting with IsLqDesc set, which gives the
            // 10, 3, 2 order checked below.
            var setting = renderer.GetChartRenderSetting(card, f => f == "Table()" ? table : null, f => new IsFillFormula { IsLqDesc = true });

            var list = new GridListControl();
            renderer.Render(list, setting);

            var grid = list.GridControl;
            // Numbers sort as numbers (10 before 3), not as text.
            Assert.Equal(new[] { "10", "3", "2" }, Enumerable.Range(0, grid.Rows.Count).Select(i => (string)grid[i, 0]).ToArray());
            // The selected row key is the first value in the list.
            Assert.Equal("10", list.SelectedRowKey.DisplayText);
        }
    }
}
