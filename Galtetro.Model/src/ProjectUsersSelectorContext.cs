using System;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// What the project user selector shows: the team's groups and the users outside any group,
    /// the project's present members, and which users the last search leaves shown.
    /// </summary>
    public class ProjectUsersSelectorContext
    {
        /// <summary>
        /// The project's members, each with the Role held in it, as a group named after the
        /// project.
        /// </summary>
        public UserGroup Project { get; set; } = new UserGroup();

        public List<User> RootUsers { get; } = new List<User>();

        public List<UserGroup> UserGroups { get; } = new List<UserGroup>();

        /// <summary>
        /// Each user and whether the search shows it.
        /// </summary>
        public List<Tuple<User, bool>> UserViewStates { get; } = new List<Tuple<User, bool>>();
    }
}
