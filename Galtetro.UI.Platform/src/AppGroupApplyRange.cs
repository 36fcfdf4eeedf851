/*
 * A ribbon group that supplies only its Text; this class adds no commands itself.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 应用范围类命令组（B03 项卡二·"计算表格&amp;校验表格"右第二行）。
    /// </summary>
    public class AppGroupApplyRange : AppCommandGroup
    {
        public override string Text
        {
            get { return "应用范围"; }
        }
    }
}
