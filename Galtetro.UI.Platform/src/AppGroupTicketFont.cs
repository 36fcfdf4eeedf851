/*
 * Gives this command group the fixed caption 票文字格式 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票文字格式类命令组（B04 项卡一）。
    /// </summary>
    public class AppGroupTicketFont : AppCommandGroup
    {
        public override string Text
        {
            get { return "票文字格式"; }
        }
    }
}
