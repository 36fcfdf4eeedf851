/*
 * A ribbon group holding the nine shared alignment actions from AppCommands, each calling a
 * Ribbon...Clicked method of the table editor.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文字对齐类命令组（B04 项卡二·文字屏左中）。
    /// </summary>
    public class AppGroupAlign : AppCommandGroup
    {
        /// <summary>
        /// Adds them row by row, top then middle then bottom, left to right within each row;
        /// Commands keeps them in the order of these Add calls.
        /// </summary>
        public AppGroupAlign()
        {
            this.Commands.Add(AppCommands.AlignTopLeft);
            this.Commands.Add(AppCommands.AlignTopCenter);
            this.Commands.Add(AppCommands.AlignTopRight);
            this.Commands.Add(AppCommands.AlignMiddleLeft);
            this.Commands.Add(AppCommands.AlignMiddleCenter);
            this.Commands.Add(AppCommands.AlignMiddleRight);
            this.Commands.Add(AppCommands.AlignBottomLeft);
            this.Commands.Add(AppCommands.AlignBottomCenter);
            this.Commands.Add(AppCommands.AlignBottomRight);
        }

        public override string Text
        {
            get { return "文字对齐"; }
        }
    }
}
