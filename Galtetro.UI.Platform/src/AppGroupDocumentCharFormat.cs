/*
 * A ribbon group that supplies only its Text; this class adds no commands itself.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文档文字格式命令组（B02 项卡二·校屏左上/右上）。
    /// </summary>
    public class AppGroupDocumentCharFormat : AppCommandGroup
    {
        public override string Text
        {
            get { return "文档文字格式"; }
        }
    }
}
