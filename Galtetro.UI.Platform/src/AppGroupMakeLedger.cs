/*
 * Gives this command group the fixed caption 编制 through its Text override only.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 编制类命令组（B01 造账区左上）。
    /// </summary>
    public class AppGroupMakeLedger : AppCommandGroup
    {
        public override string Text
        {
            get { return "编制"; }
        }
    }
}
