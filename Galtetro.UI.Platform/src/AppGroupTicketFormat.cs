namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票格式类命令组（B04 项卡二 第1row 第4col）。
    /// </summary>
    public class AppGroupTicketFormat : AppCommandGroup
    {
        public override string Text
        {
            get { return "票格式"; }
        }
    }
}
