namespace Galtetro.Model
{
    /// <summary>
    /// What a table row is for: data, header, title or foot, totals and subtotals, and the special rows of ledgers.
    /// </summary>
    public enum RowRole
    {
        Normal,
        Data,
        Detail,
        ListDetail,
        FillerDetail,
        Header,
        HeaderDetail,
        Head,
        Column,
        ColumnHeader,
        Title,
        Footer,
        Tail,
        Fixed,
        FIXED,
        Sum,
        Substract,
        Subtotal,
        SubTotal,
        Total,
        AUTO_TOTAL,
        USER_TOTAL,
        AMONG,
        MINUS,
        SMART_ZERO,
        ColSub,
        RowSub,
        LeftTopLeft,
        TopLeftSpan,
        Comment,
        ControlFormula,
        LinkData,
        MachData,
        MachFormula,
        Disaggregate,
        月度汇总表行,
        科目余额表行,
        试算表子窗口记录行
    }
}
