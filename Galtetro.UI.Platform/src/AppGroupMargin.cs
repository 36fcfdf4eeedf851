/*
 * Gives this command group the fixed caption 正文边距 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 正文边距类命令组（B03 项卡一·"打印设置"全列第四行）。
    /// </summary>
    public class AppGroupMargin : AppCommandGroup
    {
        public override string Text
        {
            get { return "正文边距"; }
        }
    }
}
