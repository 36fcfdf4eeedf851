/*
 * A ribbon group defined only by its title; no commands are added here.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 账表解析类命令组（B01 查看区左中）。
    /// </summary>
    public class AppGroupLedgerAnalysis : AppCommandGroup
    {
        public override string Text
        {
            get { return "账表解析"; }
        }
    }
}
