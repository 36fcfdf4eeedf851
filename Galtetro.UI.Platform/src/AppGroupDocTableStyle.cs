/*
 * A ribbon group giving just its title through Text; it adds no commands here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文档表格样式类命令组（B04 项卡一·格式屏中）。
    /// </summary>
    public class AppGroupDocTableStyle : AppCommandGroup
    {
        public override string Text
        {
            get { return "文档表格样式"; }
        }
    }
}
