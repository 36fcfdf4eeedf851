using System;
using System.Linq;
using System.Reflection;
using C1.Win.C1Command;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Subtotals (分类汇总) and total rows (生成合计行) on the sample's 销售明细 (a title row, three
    /// sales rows, the sample's own 合计 row; 数量 and 金额 summed), opened from the project tree.
    /// </summary>
    public class SubtotalTests : SampleWindowTests
    {
        private readonly TableEditor _editor;

        public SubtotalTests()
        {
            _editor = Open("销售明细");
        }

        /// <summary>
        /// Whether the editor's menus show the command, as they ask its state before showing it.
        /// </summary>
        private bool IsShown(string command)
        {
            var cmd = (C1Command)typeof(TableEditor).GetField(command, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_editor);
            typeof(C1Command).GetMethod("QueryState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, null);
            return cmd.Visible;
        }

        private Row RowLabelled(int col, string label)
        {
            return Table.Rows.Single(r => Equals(Table[r.Index, col].Value, label));
        }

        [Fact]
        public void SubtotalByCustomerGivesEachCustomersLabelAndSums()
        {
            // 客户 is empty (the model's null) in the title and 合计 rows, a group of its own.
            _editor.Select(1, 1);
            _editor.Subtotal();

            var north = RowLabelled(1, "北方文化 小计");
            Assert.Equal(RowRole.Subtotal, north.Role);
            Assert.Equal(300d, Convert.ToDouble(Table[north.Index, 3].Value));
            Assert.Equal(900d, Convert.ToDouble(Table[north.Index, 5].Value));
            var east = RowLabelled(1, "华东商贸 小计");
            Assert.Equal(124d, Convert.ToDouble(Table[east.Index, 3].Value));
            Assert.Equal(1856d, Convert.ToDouble(Table[east.Index, 5].Value));
            var total = RowLabelled(1, "总计");
            Assert.Equal(RowRole.Total, total.Role);
            Assert.Equal(2756d, Convert.ToDouble(Table[total.Index, 5].Value));
            Assert.True(IsShown("cmdCancelSubtotal"));
        }

        [Fact]
        public void CancellingTheSubtotalLeavesTheSamplesOwnTotalRow()
        {
            int rows = Table.Rows.Count;
            _editor.Select(1, 1);
            _editor.Subtotal();
            _editor.CancelSubtotal();

            Assert.Equal(rows, Table.Rows.Count);
            Assert.DoesNotContain(Table.Rows, r => r.Role == RowRole.Subtotal || r.Role == RowRole.Total);
            Assert.Equal("合计", Table[rows - 1, 0].Value);
            Assert.False(IsShown("cmdCancelSubtotal"));
        }

        [Fact]
        public void TheTotalRowCanBeCancelledAfterItIsMade()
        {
            _editor.Select(1, 1);
            Assert.False(IsShown("cmdCancelSumColumns"));
            _editor.SumColumns();
            Assert.True(IsShown("cmdCancelSumColumns"));

            _editor.CancelSumColumns();
            Assert.DoesNotContain(Table.Rows, r => r.Role == RowRole.AUTO_TOTAL);
            Assert.False(IsShown("cmdCancelSumColumns"));
        }
    }
}
