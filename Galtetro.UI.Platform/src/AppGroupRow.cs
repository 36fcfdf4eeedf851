/*
 * Builds the row group: the constructor adds IncreaseRowHeight and then DecreaseRowHeight to
 * Commands, and Text returns the caption 行.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 行类命令组（B04 项卡一·格式屏右中）。
    /// </summary>
    public class AppGroupRow : AppCommandGroup
    {
        public AppGroupRow()
        {
            this.Commands.Add(AppCommands.IncreaseRowHeight);
            this.Commands.Add(AppCommands.DecreaseRowHeight);
        }

        public override string Text
        {
            get { return "行"; }
        }
    }
}
