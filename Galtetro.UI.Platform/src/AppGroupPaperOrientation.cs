/*
 * Gives this command group the fixed caption 纸张定向 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 纸张定向类命令组（B03 项卡一·"打印设置"全列第二行）。
    /// </summary>
    public class AppGroupPaperOrientation : AppCommandGroup
    {
        public override string Text
        {
            get { return "纸张定向"; }
        }
    }
}
