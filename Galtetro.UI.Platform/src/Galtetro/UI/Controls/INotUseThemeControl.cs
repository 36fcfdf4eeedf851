namespace Galtetro.UI.Controls
{
    /// <summary>
    /// 标记不使用主题的控件：主题不改它及其内部控件的颜色
    /// </summary>
    public interface INotUseThemeControl
    {
    }
}
