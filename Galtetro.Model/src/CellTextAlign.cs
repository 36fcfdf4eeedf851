namespace Galtetro.Model
{
    /// <summary>
    /// Where text sits in a cell. Center, Right and Top are the short names of MiddleCenter, MiddleRight and TopLeft.
    /// </summary>
    public enum CellTextAlign
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Center,
        Right,
        Top
    }
}
