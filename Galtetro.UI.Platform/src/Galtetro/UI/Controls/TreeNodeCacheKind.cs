namespace Galtetro.UI.Controls
{
    /// <summary>
    /// What kind of view a cached tree-node state belongs to.
    /// </summary>
    public enum TreeNodeCacheKind
    {
        Table
    }
}
