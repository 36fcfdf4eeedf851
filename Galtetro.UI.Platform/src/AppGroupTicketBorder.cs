namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票边框类命令组（B04 项卡二 第1row 第1col）。
    /// </summary>
    public class AppGroupTicketBorder : AppCommandGroup
    {
        public override string Text
        {
            get { return "票边框"; }
        }
    }
}
