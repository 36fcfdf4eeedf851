/*
 * A ribbon group giving just its title through Text; it adds no commands here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 从账表填列类命令组（B01 查看区左中·暗色卡片）。
    /// </summary>
    public class AppGroupFillFromLedger : AppCommandGroup
    {
        public override string Text
        {
            get { return "从账表填列"; }
        }
    }
}
