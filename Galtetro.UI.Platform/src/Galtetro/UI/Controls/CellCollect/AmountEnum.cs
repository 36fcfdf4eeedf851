namespace Galtetro.UI.Controls.CellCollect
{
    /// <summary>
    /// The amount of an account that a cell collection takes.
    /// </summary>
    public enum AmountEnum
    {
        期初借方余额,
        期初贷方余额,
        借方发生额,
        贷方发生额,
        借方余额,
        贷方余额,
        上期借方发生额,
        上期贷方发生额
    }
}
