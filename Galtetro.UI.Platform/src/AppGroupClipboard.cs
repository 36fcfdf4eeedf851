/*
 * A ribbon group whose constructor adds the shared Copy, Cut and Paste commands, in that order, to
 * the inherited Commands list.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 剪贴板命令组（B02 项卡一·写屏左上）。
    /// </summary>
    public class AppGroupClipboard : AppCommandGroup
    {
        public AppGroupClipboard()
        {
            this.Commands.Add(AppCommands.Copy);
            this.Commands.Add(AppCommands.Cut);
            this.Commands.Add(AppCommands.Paste);
        }

        public override string Text
        {
            get { return "剪贴板"; }
        }
    }
}
