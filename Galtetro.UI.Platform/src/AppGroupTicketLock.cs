namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票锁定类命令组（B04 项卡二 第1row 第6col）。
    /// </summary>
    public class AppGroupTicketLock : AppCommandGroup
    {
        public override string Text
        {
            get { return "票锁定"; }
        }
    }
}
