namespace Galtetro.Model
{
    /// <summary>
    /// Horizontal placement of a dashboard page's title.
    /// </summary>
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
