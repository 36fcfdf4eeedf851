using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A node of a project's tree (a directory or a table). Its permissions grant each user role
    /// read, write and schema rights; a role without a grant of its own takes the parent
    /// directory's.
    /// </summary>
    public abstract class TreeNodeBase
    {
        protected TreeNodeBase(Project project, Id64 id)
        {
            Project = project;
            Id = id;
            Permissions = new ObjectPermissions(() => Project, () => Parent?.Permissions);
        }

        public Id64 Id { get; }

        public Project Project { get; }

        public string Name { get; set; }

        public TreeDirectoryNode Parent { get; internal set; }

        /// <summary>
        /// The node's place among its parent's children.
        /// </summary>
        public int Index
        {
            get { return Parent == null ? 0 : Parent.Children.IndexOf(this); }
        }

        public ObjectPermissions Permissions { get; }

        /// <summary>
        /// Whether members read (RowRead) or write (RowWrite) only the rows they own.
        /// </summary>
        public bool RowRead { get; set; }

        public bool RowWrite { get; set; }

        public bool HasReadPermission()
        {
            return Permissions.CanRead();
        }

        public bool HasWritePermission()
        {
            return Permissions.CanWrite();
        }

        public bool HasSchemaPermission()
        {
            return Permissions.CanEditSchema();
        }

        /// <summary>
        /// The message for a user who lacks a right here, naming the first missing one; empty
        /// when the user has them all.
        /// </summary>
        public string GetDontHavePermissionString()
        {
            if (!HasReadPermission())
                return $"您没有“{Name}”的查看权限";
            if (!HasWritePermission())
                return $"您没有“{Name}”的编辑权限";
            if (!HasSchemaPermission())
                return $"您没有“{Name}”的结构修改权限";
            return string.Empty;
        }
    }
}
