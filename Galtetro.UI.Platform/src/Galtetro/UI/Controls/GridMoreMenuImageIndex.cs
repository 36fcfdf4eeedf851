namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Which icons a theme puts on highlighted grid rows: the normal ones (Option1) or white ones
    /// (Option2, for dark highlights).
    /// </summary>
    public enum GridMoreMenuImageIndex
    {
        Option1,
        Option2
    }
}
