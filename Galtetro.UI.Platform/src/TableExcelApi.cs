namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Marks of the table's own exchange text: a paste that starts with CELL_BODY_HEAD holds cell
    /// bodies of the program's own copy, which the plain-text paste leaves alone.
    /// </summary>
    public static class TableExcelApi
    {
        public const string CELL_BODY_HEAD = "#GaltetroCellBody#";
    }
}
