using System;

namespace Galtetro.UI.Platform
{
    // Stand-in: the server that tells which cell another member changed is not rebuilt here, so
    // TableCellChanged is never raised.
    /// <summary>
    /// News of the other members of the project.
    /// </summary>
    public class MemberManager
    {
        private static readonly MemberManager _instance = new MemberManager();

        public static MemberManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Another member changed a cell; the argument is the cell's id.
        /// </summary>
        public event EventHandler<long> TableCellChanged
        {
            add { }
            remove { }
        }
    }
}
