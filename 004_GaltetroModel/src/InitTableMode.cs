namespace Galtetro.Model
{
    /// <summary>
    /// How a table added to a project's tree starts; AntiBalance: empty, without rows or columns.
    /// </summary>
    public enum InitTableMode
    {
        AntiBalance
    }
}
