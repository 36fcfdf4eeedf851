/*
 * Gives this command group the fixed caption 票文字对齐 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票文字对齐类命令组（B04 项卡一）。
    /// </summary>
    public class AppGroupTicketAlign : AppCommandGroup
    {
        public override string Text
        {
            get { return "票文字对齐"; }
        }
    }
}
