/*
 * A ribbon group whose constructor adds the shared Information command, the only command this
 * class adds.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 帮助类命令组（B03 项卡三·"校验文档"第二行）。
    /// </summary>
    public class AppGroupHelp : AppCommandGroup
    {
        public AppGroupHelp()
        {
            this.Commands.Add(AppCommands.Information);
        }

        public override string Text
        {
            get { return "帮助"; }
        }
    }
}
