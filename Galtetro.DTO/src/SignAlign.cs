namespace Galtetro.DTO
{
    /// <summary>
    /// Where a signature goes in its foot row: the first, second or third column (the value is
    /// that column's index).
    /// </summary>
    public enum SignAlign
    {
        Left,
        Middle,
        Right
    }
}
