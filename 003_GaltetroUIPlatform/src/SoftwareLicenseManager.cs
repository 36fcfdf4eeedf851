namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The licence check. No licence is installed here, so every check refuses.
    /// </summary>
    public static class SoftwareLicenseManager
    {
        public static bool IsAllowModifyTableStruct()
        {
            return false;
        }

        public static bool IsAllowDesignTicket()
        {
            return false;
        }
    }
}
