/*
 * Gives this command group the fixed caption 管理变量 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 管理变量类命令组（A01 文件屏左下）。
    /// </summary>
    public class AppGroupManageVariables : AppCommandGroup
    {
        public override string Text
        {
            get { return "管理变量"; }
        }
    }
}
