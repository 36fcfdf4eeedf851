/*
 * A ribbon group that supplies only its Text; it adds no commands.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 查找命令组（B01 查看区中/右）。
    /// </summary>
    public class AppGroupFind : AppCommandGroup
    {
        public override string Text
        {
            get { return "查找"; }
        }
    }
}
