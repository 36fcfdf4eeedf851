/*
 * A ribbon group adding the shared IndentCell and UnindentCell actions, which call
 * TableEditor.Indent and Unindent when run.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 段落缩进类命令组（B04 项卡二·文字屏中）。
    /// </summary>
    public class AppGroupIndent : AppCommandGroup
    {
        public AppGroupIndent()
        {
            this.Commands.Add(AppCommands.IndentCell);
            this.Commands.Add(AppCommands.UnindentCell);
        }

        public override string Text
        {
            get { return "段落缩进"; }
        }
    }
}
