/*
 * Gives this command group the fixed caption 票格式设置 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票格式设置类命令组（B04 项卡一·格式屏右下）。
    /// </summary>
    public class AppGroupTitleColumn : AppCommandGroup
    {
        public override string Text
        {
            get { return "票格式设置"; }
        }
    }
}
