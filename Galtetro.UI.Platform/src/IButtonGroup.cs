/*
 * A container of rounded buttons gives them its background colour.
 */
using System.Drawing;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 按钮组（放置圆角按钮的容器），向按钮提供背景色
    /// </summary>
    public interface IButtonGroup
    {
        Color GetBackColor();
    }
}
