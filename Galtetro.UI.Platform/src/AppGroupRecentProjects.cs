/*
 * Gives this command group the fixed caption 最近使用工作项目 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 最近使用工作项目类命令组（A01 暗色卡片区）。
    /// </summary>
    public class AppGroupRecentProjects : AppCommandGroup
    {
        public override string Text
        {
            get { return "最近使用工作项目"; }
        }
    }
}
