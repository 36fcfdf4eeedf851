using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// One request of the find and replace window. The handler sets Found when a cell matched
    /// (and, for a replace, was replaced).
    /// </summary>
    public class TableFindEventArgs : EventArgs
    {
        public string FindWhat { get; set; }

        public string ReplaceWith { get; set; }

        public MatchMode Mode { get; set; }

        public bool CaseSensitive { get; set; }

        /// <summary>
        /// For a replace: every match in the table, not only the next one.
        /// </summary>
        public bool ReplaceAll { get; set; }

        public bool Found { get; set; }
    }
}
