/*
 * A ribbon group defined only by its title; no commands are added here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文档锁定命令组（B03 项卡一·审屏左上）。
    /// </summary>
    public class AppGroupDocumentLock : AppCommandGroup
    {
        public override string Text
        {
            get { return "文档锁定"; }
        }
    }
}
