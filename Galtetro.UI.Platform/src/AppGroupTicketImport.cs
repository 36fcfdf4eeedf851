namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票导入类命令组（B04 项卡二 第1row 第5col）。
    /// </summary>
    public class AppGroupTicketImport : AppCommandGroup
    {
        public override string Text
        {
            get { return "票导入"; }
        }
    }
}
