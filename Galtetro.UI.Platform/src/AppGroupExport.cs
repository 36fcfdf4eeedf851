/*
 * A ribbon group that overrides only Text and adds no commands of its own.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 输出类命令组（B03 项卡一·"打印"第四行）。
    /// </summary>
    public class AppGroupExport : AppCommandGroup
    {
        public override string Text
        {
            get { return "输出"; }
        }
    }
}
