/*
 * A ribbon group that overrides only Text and adds no commands of its own.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 公式工片类命令组（B03 项卡三·"校验文档"第三行）。
    /// </summary>
    public class AppGroupFormulaTip : AppCommandGroup
    {
        public override string Text
        {
            get { return "公式工片"; }
        }
    }
}
