/*
 * A ribbon group that supplies only its Text; this class adds no commands itself.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 页眉边距类命令组（B03 项卡一·"打印设置"全列第五行）。
    /// </summary>
    public class AppGroupHeaderMargin : AppCommandGroup
    {
        public override string Text
        {
            get { return "页眉边距"; }
        }
    }
}
