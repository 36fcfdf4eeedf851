namespace Galtetro.Model
{
    /// <summary>
    /// The organisation the current user works in. Sign-in stand-in (see User): the local user's
    /// team is a fixed one at level 0, the plain edition's level.
    /// </summary>
    public class UserTeam
    {
        public static UserTeam Current { get; set; } = new UserTeam { Name = "本地", Level = 0 };

        public string Name { get; set; }

        /// <summary>
        /// The team's service level; level 1 and above offer ticket reports.
        /// </summary>
        public int Level { get; set; }
    }
}
