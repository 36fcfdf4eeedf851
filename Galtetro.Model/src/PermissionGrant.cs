namespace Galtetro.Model
{
    /// <summary>
    /// One right of an object (for now write) as the object grants it: to every role, or only to
    /// some.
    /// </summary>
    public class PermissionGrant
    {
        public PermissionGrant(bool grantAll)
        {
            GrantAll = grantAll;
        }

        /// <summary>
        /// Whether the object sets no limit of its own on the right: no role's grant set on it
        /// leaves the right out.
        /// </summary>
        public bool GrantAll { get; private set; }
    }
}
