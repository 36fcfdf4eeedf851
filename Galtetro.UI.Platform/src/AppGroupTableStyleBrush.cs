/*
 * Gives this command group the fixed caption 表格样式刷 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格样式刷命令组（B02 项卡一·写屏右中，暗色主题）。
    /// </summary>
    public class AppGroupTableStyleBrush : AppCommandGroup
    {
        public override string Text
        {
            get { return "表格样式刷"; }
        }
    }
}
