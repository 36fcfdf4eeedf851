namespace Galtetro.Model
{
    /// <summary>
    /// The weight of a table border line.
    /// </summary>
    public enum LineStyle
    {
        None,
        Thin,
        Thick
    }
}
