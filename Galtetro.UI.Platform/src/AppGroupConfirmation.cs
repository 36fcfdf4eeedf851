/*
 * A ribbon group giving just its title through Text; it adds no commands here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 确认类命令组（B03 项卡一·审屏左上）。
    /// </summary>
    public class AppGroupConfirmation : AppCommandGroup
    {
        public override string Text
        {
            get { return "确认"; }
        }
    }
}
