namespace Galtetro.Model
{
    /// <summary>
    /// How a numeric zero is shown: as a number, or as a blank cell.
    /// </summary>
    public enum ZeroFormat
    {
        Display,
        BlankFillZero
    }
}
