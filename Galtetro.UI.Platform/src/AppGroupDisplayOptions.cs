/*
 * A ribbon group defined only by its title; no commands are added here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 显示选项类命令组（B04 项卡一·格式屏上）。
    /// </summary>
    public class AppGroupDisplayOptions : AppCommandGroup
    {
        public override string Text
        {
            get { return "显示选项"; }
        }
    }
}
