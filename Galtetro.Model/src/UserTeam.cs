namespace Galtetro.Model
{
    /// <summary>
    /// The organisation the current user works in. Sign-in stand-in (see User): the local user's
    /// team is a fixed one at level 0, the plain edition's level.
    /// </summary>
    public class UserTeam
    {
        public static UserTeam Current { get; set; } = new UserTeam { Level = 0 };

        /// <summary>
        /// The team's service level; level 1 and above offer ticket reports.
        /// </summary>
        public int Level { get; set; }
    }
}
