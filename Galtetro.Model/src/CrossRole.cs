namespace Galtetro.Model
{
    /// <summary>
    /// A column's part in a cross table. A column outside one has the role None, which the
    /// table editor also names Normal.
    /// </summary>
    public enum CrossRole
    {
        None,
        Normal = None
    }
}
