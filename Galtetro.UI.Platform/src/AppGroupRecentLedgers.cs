/*
 * Gives this command group the fixed caption 最近使用账表 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 最近使用账表类命令组（B01 暗色卡片区左末）。
    /// </summary>
    public class AppGroupRecentLedgers : AppCommandGroup
    {
        public override string Text
        {
            get { return "最近使用账表"; }
        }
    }
}
