namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票列移定位类命令组（B04 项卡二 第2row 第2col）。
    /// </summary>
    public class AppGroupTicketColumnMove : AppCommandGroup
    {
        public override string Text
        {
            get { return "票列移定位"; }
        }
    }
}
