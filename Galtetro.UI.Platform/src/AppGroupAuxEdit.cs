/*
 * A ribbon group that only overrides Text and adds no commands of its own.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 辅助编辑类命令组（B04 项卡二·文字屏右下）。
    /// </summary>
    public class AppGroupAuxEdit : AppCommandGroup
    {
        public override string Text
        {
            get { return "辅助编辑"; }
        }
    }
}
