/*
 * Gives this command group the fixed caption 会员管理 through its Text override, and nothing else.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 会员管理类命令组（B04 项卡三第一行第一列）。
    /// </summary>
    public class AppGroupMemberManage : AppCommandGroup
    {
        public override string Text
        {
            get { return "会员管理"; }
        }
    }
}
