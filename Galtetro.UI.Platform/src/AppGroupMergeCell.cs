/*
 * Gives this command group the fixed caption 单元格 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 单元格类命令组（B04 项卡一·格式屏右下·白色底）。
    /// </summary>
    public class AppGroupMergeCell : AppCommandGroup
    {
        public override string Text
        {
            get { return "单元格"; }
        }
    }
}
