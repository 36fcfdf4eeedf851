using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// A function the formula engine (FormulaEvaluator) knows: its name, the category the function
    /// menus group it under, what it does and its parameters.
    /// </summary>
    public class FunctionInfo
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }

        public List<FunctionParameterInfo> Parameters { get; set; }

        /// <summary>
        /// Every function the engine evaluates.
        /// </summary>
        public static List<FunctionInfo> AllFunctionInfos { get; } = new List<FunctionInfo>
        {
            Create("SUM", "统计", "求数值之和", "数值", "数值、列或区域，可有多个"),
            Create("AVERAGE", "统计", "求数值的平均值", "数值", "数值、列或区域，可有多个"),
            Create("COUNT", "统计", "统计数值的个数", "数值", "数值、列或区域，可有多个"),
            Create("MAX", "统计", "求数值中的最大值", "数值", "数值、列或区域，可有多个"),
            Create("MIN", "统计", "求数值中的最小值", "数值", "数值、列或区域，可有多个"),
            Create("IF", "逻辑", "条件成立时取第二个参数，否则取第三个参数", "条件", "判断的条件", "成立值", "条件成立时的值", "不成立值", "条件不成立时的值，可省略"),
            Create("SUMIF", "统计", "对满足条件的行求和", "条件", "在求和列的每一行判断的条件", "求和列", "求和的列"),
            Create("VLOOKUP", "数据", "取条件成立的第一行中该列的值，没有这样的行时为空", "条件", "在取值列的每一行判断的条件", "取值列", "取值的列"),
            Create("DISTINCT", "数据", "列出列中不重复的非空值，每个值一行", "列", "取值的列，可有多个"),
            Create("DistinctUp", "数据", "列出列中不重复的非空值，每个值一行，按升序排列", "列", "取值的列，可有多个"),
            Create("DistinctDown", "数据", "列出列中不重复的非空值，每个值一行，按降序排列", "列", "取值的列，可有多个"),
            Create("DistinctF", "数据", "列出列中条件成立的行里不重复的非空值，每个值一行", "条件", "在取值列的每一行判断的条件", "取值列", "取值的列，条件与列可成对有多个"),
            Create("Foot", "数据", "取表格表尾中该行该列单元格的值", "表", "{表名}", "行", "表尾的行号，从1起", "列", "表尾的列号，从1起"),
            Create("ColName", "数据", "取列的列标题", "列", "取标题的列"),
            Create("Table", "图表", "把各列并排成表，每行一行数据，列名取列标题", "列", "取值的列，可有多个"),
            Create("TableH", "图表", "按分类汇总：每类一行，其余各列求和", "分类列", "分类的列", "值列", "求和的列，可有多个"),
            Create("TableCross", "图表", "交叉表：行分类每类一行，列分类每类一列，单元格为值之和", "行分类列", "分行的列", "列分类列", "分列的列", "值列", "求和的列"),
            Create("TreeList", "图表", "把各行逐级分组成树，末级节点的值取键列", "键列", "末级节点的值", "级列", "各级分组的列，可有多个"),
            Create("GetValue", "图表", "取看板上该名称的列表框或选项钮组中选中的值", "名称", "列表框或选项钮组的名称")
        };

        /// <summary>
        /// The functions offered in the function menus: all of them, none is kept back.
        /// </summary>
        public static List<FunctionInfo> PublicFunctionInfos
        {
            get { return AllFunctionInfos; }
        }

        /// <summary>
        /// parameters: name and description of each parameter in turn.
        /// </summary>
        private static FunctionInfo Create(string name, string category, string description, params string[] parameters)
        {
            var result = new FunctionInfo { Name = name, Category = category, Description = description, Parameters = new List<FunctionParameterInfo>() };
            for (int i = 0; i + 1 < parameters.Length; i += 2)
                result.Parameters.Add(new FunctionParameterInfo(parameters[i], parameters[i + 1]));
            return result;
        }
    }
}
