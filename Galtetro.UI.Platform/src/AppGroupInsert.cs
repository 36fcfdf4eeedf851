/*
 * A ribbon group adding the shared InsertRefTable and InsertVariable commands, in that order, and
 * titling itself through Text.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 插入命令组（B02 项卡三·插屏左上）。
    /// </summary>
    public class AppGroupInsert : AppCommandGroup
    {
        public AppGroupInsert()
        {
            this.Commands.Add(AppCommands.InsertRefTable);
            this.Commands.Add(AppCommands.InsertVariable);
        }

        public override string Text
        {
            get { return "插入"; }
        }
    }
}
