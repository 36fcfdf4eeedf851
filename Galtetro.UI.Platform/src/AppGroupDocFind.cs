/*
 * A ribbon group that overrides only Text and adds no commands of its own.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文档查找命令组（B02 项卡一·写屏左下）。
    /// </summary>
    public class AppGroupDocFind : AppCommandGroup
    {
        public override string Text
        {
            get { return "文档查找"; }
        }
    }
}
