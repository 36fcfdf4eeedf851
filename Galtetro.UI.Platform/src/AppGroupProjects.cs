/*
 * Gives this command group the fixed caption 工作项目 through its Text override only.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 工作项目类命令组（C10 显示区）。
    /// </summary>
    public class AppGroupProjects : AppCommandGroup
    {
        public override string Text
        {
            get { return "工作项目"; }
        }
    }
}
