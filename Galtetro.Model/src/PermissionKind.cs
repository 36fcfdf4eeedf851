using System;

namespace Galtetro.Model
{
    /// <summary>
    /// What a role may do with a tree node, a column or a row: read it, write its values, change
    /// its structure (schema).
    /// </summary>
    [Flags]
    public enum PermissionKind
    {
        None = 0,
        Read = 1,
        Write = 2,
        Schema = 4,
        All = Read | Write | Schema
    }
}
