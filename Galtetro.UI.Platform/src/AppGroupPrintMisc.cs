/*
 * Gives this command group the fixed caption 打印 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 打印类命令组（B03 项卡一·"打印设置"右二列）。
    /// </summary>
    public class AppGroupPrintMisc : AppCommandGroup
    {
        public override string Text
        {
            get { return "打印"; }
        }
    }
}
