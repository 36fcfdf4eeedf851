namespace Galtetro.Model
{
    /// <summary>
    /// A column's part in consolidating other tables into this one: a column copied from a
    /// source table, a group key column, or a column that adds up the copied ones.
    /// </summary>
    public enum ConsolidateRole
    {
        Normal,
        SrcCol,
        GroupDataCol,
        AggregateDestCol
    }
}
