namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Settings of a theme that drawing code asks for.
    /// </summary>
    public class ThemeContext
    {
        public GridMoreMenuImageIndex GridMoreMenuImageIndexOnHighLightRow { get; set; }
    }
}
