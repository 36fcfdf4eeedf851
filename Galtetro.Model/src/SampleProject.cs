using System;
using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The sample project shipped with the program: written under Project.DataFolder on first
    /// start, read from there afterwards. Three tables in two directories with text, numbers,
    /// dates, a drop-down list column, a merged title row, a foot, a sort rule and formula
    /// columns (the formulas are text until the formula engine evaluates them), and a chart
    /// dashboard of the sales.
    /// </summary>
    public static class SampleProject
    {
        public static readonly Id64 Id = new Id64(1000);

        /// <summary>
        /// The sample project, written first if it is not on disk or cannot be read.
        /// </summary>
        public static Project EnsureCreated()
        {
            var project = Project.Open(Id);
            if (project.IsLoaded)
                return project;
            project = Build();
            // The formulas' values are written too, for the dashboard's cards that read the tables.
            foreach (var node in project.GetAllTableNodes())
                node.Table.CalculateRecursive();
            project.Save();
            return project;
        }

        private static Project Build()
        {
            var project = new Project { Id = Id, Name = "示例项目", Creator = User.Current };
            project.Users[User.Current] = UserRole.ProjectOwner;
            var sales = project.Root.AddDirectory("销售");
            var products = sales.AddTable("产品目录", "A-1").Table;
            Fill(products, new[] { "产品", "类别", "单价", "上架日期", "在售" },
                new[] { DataFormatType.String, DataFormatType.String, DataFormatType.Number, DataFormatType.Date, DataFormatType.CheckBox },
                new List<object[]>
                {
                    new object[] { "笔记本", "文具", 12.5, new DateTime(2026, 1, 5), true },
                    new object[] { "签字笔", "文具", 3.0, new DateTime(2026, 2, 1), true },
                    new object[] { "台灯", "家居", 89.0, new DateTime(2025, 11, 20), false },
                });
            products.Title.TitleCell.Value = "产品目录";

            var detail = sales.AddTable("销售明细", "A-2").Table;
            Fill(detail, new[] { "日期", "客户", "产品", "数量", "单价", "金额" },
                new[] { DataFormatType.Date, DataFormatType.String, DataFormatType.String, DataFormatType.Int, DataFormatType.Number_千分符, DataFormatType.Number_千分符 },
                new List<object[]>
                {
                    new object[] { new DateTime(2026, 3, 2), "华东商贸", "笔记本", 120.0, 12.5, null },
                    new object[] { new DateTime(2026, 3, 1), "北方文化", "签字笔", 300.0, 3.0, null },
                    new object[] { new DateTime(2026, 3, 5), "华东商贸", "台灯", 4.0, 89.0, null },
                });
            detail.Columns[3].UpdateSubtotalAttribs(ColumnSubtotal.Total);
            detail.Columns[5].UpdateSubtotalAttribs(ColumnSubtotal.Total);
            detail.Title.TitleCell.Value = "销售明细表";
            detail.Columns[2].UpdateStyle(detail.CellStyles.MutateAndGet(detail.Columns[2].Style, s => s.Format = new DataFormat(DataFormatType.String) { ComboList = string.Format("[2:{0}:{1}]", products.Id, products.Columns[0].Id) }));
            // The navigation tree beside the table: 客户, then 产品.
            detail.Title.NavTreeCellIdList = new List<Id64> { detail.Columns[1].Id, detail.Columns[2].Id };
            detail.TagTitleDirty();
            detail.Columns[5].UpdateFormula(Stored(detail, "[数量]*[单价]"));
            // A merged title row over the body and a total row under it.
            detail.Rows.Insert(0, 1);
            detail.Rows[0].UpdateRole(RowRole.Title);
            detail[0, 0].UpdateValue("2026年3月销售");
            detail[0, 0].UpdateStyle(detail.CellStyles.MutateAndGet(null, s => { s.Align = CellTextAlign.MiddleCenter; s.Bold = true; }));
            detail.MergeCells(0, 0, 0, detail.Columns.Count - 1);
            detail.Rows.Append(1);
            var total = detail.Rows[detail.Rows.Count - 1];
            total.UpdateRole(RowRole.USER_TOTAL);
            detail[total.Index, 0].UpdateValue("合计");
            detail[total.Index, 3].UpdateFormula(Stored(detail, "SUM([数量])"));
            detail[total.Index, 5].UpdateFormula(Stored(detail, "SUM([金额])"));
            detail.Foot.AppendRow();
            detail.Foot.InsertColumn(1, 600, 0);
            detail.Foot.GetCell(0, 0).Value = "制表人：";
            detail.Foot.GetCell(0, 1).Value = "审核人：";
            detail.TagFootDirty();
            detail.SortRule.SortColumn.Add(new TableSortRule.ColumnSortSetting { ColumnId = detail.Columns[0].Id, OrderType = TableSortRule.SortOrder.ASC });
            detail.TagSortRuleDirty();
            detail.Rows.SortBySortingRule();

            var summary = project.Root.AddDirectory("汇总").AddTable("月度汇总", "B-1").Table;
            Fill(summary, new[] { "月份", "销售额", "占比" },
                new[] { DataFormatType.YearMonth, DataFormatType.Number_千分符, DataFormatType.Percent换算百分比 },
                new List<object[]>
                {
                    new object[] { new DateYearMonth(new DateTime(2026, 2, 1)), 5200.0, null },
                    new object[] { new DateYearMonth(new DateTime(2026, 3, 1)), null, null },
                });
            summary.Title.TitleCell.Value = "月度汇总";
            summary[1, 1].UpdateFormula(Stored(summary, "SUM({A-2 销售明细}[金额])"));
            summary.Columns[2].UpdateFormula(Stored(summary, "[销售额]/SUM([销售额])"));
            var chart = project.Root.AddChart("销售看板").Chart;
            var page = new ChartPage { PageName = "销售概览", PageTitle = "3月销售概览" };
            chart.AddPage(page);
            chart.AddChartCard(page, new ChartCard_ZhuXingTu { ChartTitle = "客户销量", DataSourceFormula = string.Format("TableH([2:{0}:{1}],[2:{0}:{2}])", detail.Id, detail.Columns[1].Id, detail.Columns[3].Id), Width = 6, Height = 4 });
            chart.AddChartCard(page, new ChartCard_BingTu { ChartTitle = "产品销量", DataSourceFormula = string.Format("TableH([2:{0}:{1}],[2:{0}:{2}])", detail.Id, detail.Columns[2].Id, detail.Columns[3].Id), LocationX = 6, Width = 6, Height = 4 });
            return project;
        }

        /// <summary>
        /// A formula written with references by name, in the form the engine stores (references
        /// by id), its names resolved in the table's project.
        /// </summary>
        private static string Stored(Table table, string formula)
        {
            return new FormulaEvaluator(formula).ToStoredFormula(new FormulaReferenceModelResolver(table.Project), table);
        }

        /// <summary>
        /// Gives an empty table its columns (caption and format) and data rows.
        /// </summary>
        private static void Fill(Table table, string[] captions, DataFormatType[] formats, List<object[]> rows)
        {
            table.UpdateDefaultStyle(table.CellStyles.MutateAndGet(null, s => { s.FontFamily = "宋体"; s.FontSize = 10.5f; }));
            table.Columns.Append(captions.Length);
            for (int c = 0; c < captions.Length; c++)
            {
                table.Columns[c].UpdateCaption(captions[c]);
                var format = formats[c];
                table.Columns[c].UpdateStyle(table.CellStyles.MutateAndGet(null, s => s.Format = new DataFormat(format)));
            }
            table.Rows.Append(rows.Count);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < captions.Length; c++)
                    table[r, c].UpdateValue(rows[r][c]);
        }
    }
}
