/*
 * Builds the paragraph-format group: the constructor adds UnindentFirstLine, IndentParagraph and
 * UnindentParagraph to Commands in that order, and Text returns the caption 段落格式.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 段落格式命令组（B02 项卡二·校屏左中/右中）。
    /// </summary>
    public class AppGroupParagraphFormat : AppCommandGroup
    {
        public AppGroupParagraphFormat()
        {
            this.Commands.Add(AppCommands.UnindentFirstLine);
            this.Commands.Add(AppCommands.IndentParagraph);
            this.Commands.Add(AppCommands.UnindentParagraph);
        }

        public override string Text
        {
            get { return "段落格式"; }
        }
    }
}
