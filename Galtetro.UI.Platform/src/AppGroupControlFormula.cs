/*
 * A ribbon group that builds a new AppCommandControlFormula in its constructor instead of taking a
 * shared instance from AppCommands.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 控制公式类命令组（B04 项卡二 第2row 第4col）。
    /// </summary>
    public class AppGroupControlFormula : AppCommandGroup
    {
        public AppGroupControlFormula()
        {
            this.Commands.Add(new AppCommandControlFormula());
        }

        public override string Text
        {
            get { return "控制公式"; }
        }
    }
}
