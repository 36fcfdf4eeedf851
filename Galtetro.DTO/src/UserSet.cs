namespace Galtetro.DTO
{
    /// <summary>
    /// The user's settings for this program.
    /// </summary>
    public class UserSet
    {
        public static UserConfig Config { get; } = new UserConfig();
    }
}
