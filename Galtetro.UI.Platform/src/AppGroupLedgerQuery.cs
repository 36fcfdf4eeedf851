/*
 * Gives this command group the fixed caption 账表查询 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 账表查询类命令组（B01 查看区左上）。
    /// </summary>
    public class AppGroupLedgerQuery : AppCommandGroup
    {
        public override string Text
        {
            get { return "账表查询"; }
        }
    }
}
