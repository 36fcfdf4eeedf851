namespace Galtetro.Model
{
    /// <summary>
    /// Whether an object is still in its table or has been removed from it.
    /// </summary>
    public enum SyncStatus
    {
        Unchanged,
        Removed
    }
}
