/*
 * A ribbon group defined only by its title; no commands are added here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格格式刷类命令组（B04 项卡一·格式屏右上）。
    /// </summary>
    public class AppGroupFormatBrush : AppCommandGroup
    {
        public override string Text
        {
            get { return "表格格式刷"; }
        }
    }
}
