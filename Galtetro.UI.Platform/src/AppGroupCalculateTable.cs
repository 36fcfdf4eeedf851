/*
 * A ribbon group defined only by its title; no commands are added here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 计算表格类命令组（B03 项卡二·"计算表格"第一行）。
    /// </summary>
    public class AppGroupCalculateTable : AppCommandGroup
    {
        public override string Text
        {
            get { return "计算表格"; }
        }
    }
}
