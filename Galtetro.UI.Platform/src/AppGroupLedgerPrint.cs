/*
 * Gives this command group the fixed caption 账表打印 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 账表打印类命令组（B01 查看区左下）。
    /// </summary>
    public class AppGroupLedgerPrint : AppCommandGroup
    {
        public override string Text
        {
            get { return "账表打印"; }
        }
    }
}
