namespace Galtetro.Model
{
    /// <summary>
    /// A column's part in a grouped subtotal: a key the rows are grouped by, a column summed in
    /// the subtotal rows, or a merged divide column that is never summed.
    /// </summary>
    public enum ColumnSubtotal
    {
        None,
        GroupBy,
        Total,
        MergedSubtotalDivide
    }
}
