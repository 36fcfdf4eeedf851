/*
 * A ribbon group that overrides only Text and adds no commands of its own.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 汇集分账类命令组（B02 造账区左中）。
    /// </summary>
    public class AppGroupCollectLedger : AppCommandGroup
    {
        public override string Text
        {
            get { return "汇集分账"; }
        }
    }
}
