namespace Galtetro.Model
{
    /// <summary>
    /// What a ticket shows of its table: one row as an input form (Input), the rows of a record
    /// in its data rows (OperationRecord), or fixed cells with a range of detail rows grouped by
    /// key fields (混合表).
    /// </summary>
    public enum TicketKind
    {
        Input,
        OperationRecord,
        混合表
    }
}
