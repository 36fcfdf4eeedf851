/*
 * A ribbon group that supplies only its Text; this class adds no commands itself.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 合并报表类命令组（B02 造账区左下）。
    /// </summary>
    public class AppGroupConsolidate : AppCommandGroup
    {
        public override string Text
        {
            get { return "合并报表"; }
        }
    }
}
