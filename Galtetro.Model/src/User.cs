// Sign-in stand-in: the server that signs users in is not rebuilt. The current user is a fixed
// local user, the same on every start, and owns the projects made on this machine.
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A person who works in projects. Current is the signed-in user.
    /// </summary>
    public class User
    {
        private static readonly User LocalUser = new User { Id = new Id64(1), UserName = "local", Name = "本地用户", Role = UserRole.ProjectOwner };

        private static User _current = LocalUser;

        /// <summary>
        /// The signed-in user; here always the fixed local user unless a caller sets another.
        /// </summary>
        public static User Current
        {
            get { return _current; }
            set { _current = value ?? LocalUser; }
        }

        public Id64 Id { get; set; }

        /// <summary>
        /// The login name, unique among the users of a project.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The role chosen for this user when the user is put in a project.
        /// </summary>
        public UserRole Role { get; set; }

        public bool IsSystemSupporter { get; set; }
    }
}
