namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The ledger report a cell collection reads from.
    /// </summary>
    public enum CollectObjectEnum
    {
        科目余额表,
        明细账,
        月度汇总表
    }
}
