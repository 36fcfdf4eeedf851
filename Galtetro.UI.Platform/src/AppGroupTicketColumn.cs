namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票列类命令组（B04 项卡二 第1row 第3col）。
    /// </summary>
    public class AppGroupTicketColumn : AppCommandGroup
    {
        public override string Text
        {
            get { return "票列"; }
        }
    }
}
