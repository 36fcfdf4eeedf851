using System;
using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The permissions a tree node, column or row grants each user role. A role without an entry
    /// takes the parent's grant (a table takes its directory's, a column or row its table's), and
    /// at the top the role's default. The project creator, the project owner and the Written role
    /// may do everything; a user outside the project may do nothing.
    /// </summary>
    public class ObjectPermissions
    {
        private readonly Func<Project> _project;
        private readonly Func<ObjectPermissions> _parent;

        public ObjectPermissions(Func<Project> project, Func<ObjectPermissions> parent)
        {
            _project = project;
            _parent = parent;
        }

        /// <summary>
        /// The grants set on this object itself.
        /// </summary>
        public Dictionary<UserRole, PermissionKind> ByRole { get; } = new Dictionary<UserRole, PermissionKind>();

        /// <summary>
        /// The write right as this object grants it; whether the current user may write is
        /// CanWrite().
        /// </summary>
        public PermissionGrant Write
        {
            get { return new PermissionGrant(ByRole.Values.All(k => (k & PermissionKind.Write) != 0)); }
        }

        private static PermissionKind DefaultFor(UserRole role)
        {
            switch (role)
            {
                case UserRole.Manager:
                case UserRole.ProjectOwner:
                case UserRole.Written:
                    return PermissionKind.All;
                case UserRole.Assistant:
                    return PermissionKind.Read | PermissionKind.Write;
                default:
                    return PermissionKind.Read;
            }
        }

        /// <summary>
        /// The grant of a role on this object, through the parents and the defaults.
        /// </summary>
        private PermissionKind GetForRole(UserRole role)
        {
            PermissionKind kind;
            if (ByRole.TryGetValue(role, out kind))
                return kind;
            var parent = _parent?.Invoke();
            return parent != null ? parent.GetForRole(role) : DefaultFor(role);
        }

        /// <summary>
        /// The grant of a user in the object's project.
        /// </summary>
        private PermissionKind GetForUser(User user)
        {
            var project = _project?.Invoke();
            if (project == null || user == null)
                return PermissionKind.None;
            if (project.Creator != null && project.Creator.Id == user.Id)
                return PermissionKind.All;
            var member = project.Users.Where(kv => kv.Key.Id == user.Id).ToList();
            if (member.Count == 0)
                return PermissionKind.None;
            var role = member[0].Value;
            if (role == UserRole.ProjectOwner || role == UserRole.Written)
                return PermissionKind.All;
            return GetForRole(role);
        }

        public bool CanRead()
        {
            return (GetForUser(User.Current) & PermissionKind.Read) != 0;
        }

        public bool CanWrite()
        {
            return (GetForUser(User.Current) & PermissionKind.Write) != 0;
        }

        public bool CanEditSchema()
        {
            return (GetForUser(User.Current) & PermissionKind.Schema) != 0;
        }

        /// <summary>
        /// The grants as stored text, "Role:flags" pairs separated by ';'.
        /// </summary>
        public string Serialize()
        {
            return string.Join(";", ByRole.Select(kv => kv.Key + ":" + (int)kv.Value));
        }

        public void Deserialize(string text)
        {
            ByRole.Clear();
            if (string.IsNullOrEmpty(text))
                return;
            foreach (var pair in text.Split(';'))
            {
                var parts = pair.Split(':');
                ByRole[(UserRole)Enum.Parse(typeof(UserRole), parts[0])] = (PermissionKind)int.Parse(parts[1]);
            }
        }
    }
}
