using System;

namespace Galtetro.Model
{
    /// <summary>
    /// The parts of a table changed since it was loaded or saved; Table.Save writes these.
    /// Settings, Title, Foot, SortRule and PageSetup live in the table's own record; Structure is
    /// rows, columns, styles and merges; Values is the cells.
    /// </summary>
    [Flags]
    public enum TableDirty
    {
        None = 0,
        Settings = 1,
        Title = 2,
        Foot = 4,
        SortRule = 8,
        PageSetup = 16,
        Structure = 32,
        Values = 64,
        Attachments = 128,
        All = 255
    }
}
