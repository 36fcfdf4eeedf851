/*
 * Gives this command group the fixed caption 最近使用模板 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 最近使用模板类命令组（A01 亮色·文件屏左下）。
    /// </summary>
    public class AppGroupRecentTemplates : AppCommandGroup
    {
        public override string Text
        {
            get { return "最近使用模板"; }
        }
    }
}
