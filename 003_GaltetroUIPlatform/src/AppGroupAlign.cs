namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 文字对齐类命令组（B04 项卡二·文字屏左中）。
    /// </summary>
    public class AppGroupAlign : AppCommandGroup
    {
        public override string Text
        {
            get { return "文字对齐"; }
        }
    }
}
