/*
 * A ribbon group adding the shared MorePrecision and LessPrecision actions, which call the table
 * editor's MorePrecision and LessPrecision methods.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 数据格式类命令组（B04 项卡二·文字屏右上）。
    /// </summary>
    public class AppGroupDataFormat : AppCommandGroup
    {
        public AppGroupDataFormat()
        {
            this.Commands.Add(AppCommands.MorePrecision);
            this.Commands.Add(AppCommands.LessPrecision);
        }

        public override string Text
        {
            get { return "数据格式"; }
        }
    }
}
