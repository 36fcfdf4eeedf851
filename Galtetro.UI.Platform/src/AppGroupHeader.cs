/*
 * A ribbon group giving just its title through Text; it adds no commands here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 页眉类命令组（B03 项卡一·"打印设置"右一列）。
    /// </summary>
    public class AppGroupHeader : AppCommandGroup
    {
        public override string Text
        {
            get { return "页眉"; }
        }
    }
}
