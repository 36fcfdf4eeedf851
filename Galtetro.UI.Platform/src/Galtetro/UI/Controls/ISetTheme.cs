namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A part of the window that gives itself the colours of the theme in use.
    /// </summary>
    public interface ISetTheme
    {
        void SetTheme();
    }
}
