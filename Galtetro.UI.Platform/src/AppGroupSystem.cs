/*
 * Builds the system group: the constructor adds SwitchTeam to Commands, and Text returns the
 * caption 系统.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 系统类命令组（A01 文件屏右下）。
    /// </summary>
    public class AppGroupSystem : AppCommandGroup
    {
        public AppGroupSystem()
        {
            this.Commands.Add(AppCommands.SwitchTeam);
        }

        public override string Text
        {
            get { return "系统"; }
        }
    }
}
