namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文件管理类命令组（A01 文件屏上 + 亮色·文件屏下）。
    /// </summary>
    public class AppGroupFileManage : AppCommandGroup
    {
        public override string Text
        {
            get { return "文件管理"; }
        }
    }
}
