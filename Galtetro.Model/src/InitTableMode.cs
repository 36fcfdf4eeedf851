namespace Galtetro.Model
{
    /// <summary>
    /// How a table inserted into the project tree is set up (InsertRootTable, InsertChildTable);
    /// the grouped summary table (生成分类汇总表) asks for AntiBalance.
    /// </summary>
    public enum InitTableMode
    {
        AntiBalance
    }
}
