/*
 * Gives this command group the fixed caption 管理账表 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 管理账表类命令组（B01 净底区左上）。
    /// </summary>
    public class AppGroupManageLedgers : AppCommandGroup
    {
        public override string Text
        {
            get { return "管理账表"; }
        }
    }
}
