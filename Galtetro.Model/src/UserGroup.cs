using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// A named group of users, with subgroups, as the users of a team are organised.
    /// </summary>
    public class UserGroup
    {
        public string Name { get; set; }

        public List<User> Users { get; } = new List<User>();

        public List<UserGroup> Children { get; } = new List<UserGroup>();
    }
}
