namespace Galtetro.Model
{
    /// <summary>
    /// A table's ticket (票据) design: the form its rows are entered and printed through. A table
    /// has one, empty until a ticket is designed on it.
    /// </summary>
    public class TicketTable
    {
        public TicketTable(Table table)
        {
            Table = table;
        }

        public Table Table { get; private set; }

        /// <summary>
        /// The number of fields the design binds to the table's columns.
        /// </summary>
        public int FieldsCount { get; set; }

        /// <summary>
        /// Set when the table changed in a way the cached ticket records no longer match, so the
        /// next save writes them anew.
        /// </summary>
        public bool IsCacheExpired { get; set; }

        public TicketLevel Level { get; set; }

        public bool IsEmpty()
        {
            return FieldsCount == 0;
        }

        /// <summary>
        /// Whether the current user's team level offers tickets (level 1 and above).
        /// </summary>
        public bool IsCurrentLevelSupported()
        {
            return UserTeam.Current.Level >= 1;
        }
    }
}
