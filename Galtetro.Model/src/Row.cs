using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A row of a table: its cells, one a column, its role, height, lock and who made it.
    /// </summary>
    public class Row
    {
        internal readonly List<Cell> Cells = new List<Cell>();

        internal Row(Table table, Id64 id)
        {
            Table = table;
            Id = id;
            Height = table.Rows?.DefaultHeight ?? RowCollection.StandardHeight;
            Creator = User.Current.Id;
            Permissions = new ObjectPermissions(() => Table.Project, () => Table.TreeNode?.Permissions);
        }

        public Id64 Id { get; internal set; }

        public Table Table { get; internal set; }

        public int Index { get; internal set; }

        public RowRole Role { get; internal set; }

        public int Height { get; internal set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// The id of the user who added the row.
        /// </summary>
        public Id64 Creator { get; internal set; }

        public ObjectPermissions Permissions { get; }

        public IEnumerable<Cell> GetCells()
        {
            return Cells;
        }

        public void UpdateHeight(int height)
        {
            Height = height;
            Table.TagStructureDirty();
        }

        public void UpdateLocked(bool locked)
        {
            IsLocked = locked;
            Table.TagStructureDirty();
        }

        public void UpdateRole(RowRole role)
        {
            Role = role;
            Table.TagStructureDirty();
        }

        public void Remove()
        {
            Table.Rows.Remove(Index, 1);
        }
    }
}
