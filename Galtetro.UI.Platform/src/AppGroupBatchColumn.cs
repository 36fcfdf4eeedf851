/*
 * A ribbon group whose constructor adds the single shared GenerateBatchFormula command and whose
 * Text gives its title.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 批量格式及填值类命令组（B04 项卡三）。
    /// </summary>
    public class AppGroupBatchColumn : AppCommandGroup
    {
        public AppGroupBatchColumn()
        {
            this.Commands.Add(AppCommands.GenerateBatchFormula);
        }

        public override string Text
        {
            get { return "批量格式及填值"; }
        }
    }
}
