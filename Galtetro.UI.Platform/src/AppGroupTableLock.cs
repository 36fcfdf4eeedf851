/*
 * Builds the table-lock group: the constructor adds RowOwnerExclusive and then RowOwnerLoad to
 * Commands, and Text returns the caption 表格锁定.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格锁定类命令组（B04 项卡一·格式屏下）。
    /// </summary>
    public class AppGroupTableLock : AppCommandGroup
    {
        public AppGroupTableLock()
        {
            this.Commands.Add(AppCommands.RowOwnerExclusive);
            this.Commands.Add(AppCommands.RowOwnerLoad);
        }

        public override string Text
        {
            get { return "表格锁定"; }
        }
    }
}
