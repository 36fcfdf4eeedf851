/*
 * Gives this command group the fixed caption 格式纸 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 格式纸类命令组（B03 项卡一·"打印设置"全列第一行）。
    /// </summary>
    public class AppGroupPaper : AppCommandGroup
    {
        public override string Text
        {
            get { return "格式纸"; }
        }
    }
}
