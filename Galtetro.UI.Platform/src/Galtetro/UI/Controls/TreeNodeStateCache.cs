using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The view states of the tree nodes opened in this session, by node id, so that a table
    /// reopened later shows the same scroll position and selection.
    /// </summary>
    public static class TreeNodeStateCache
    {
        private static readonly Dictionary<Id64, TreeNodeCacheState> _states = new Dictionary<Id64, TreeNodeCacheState>();

        public static bool Contains(Id64 id)
        {
            return _states.ContainsKey(id);
        }

        public static TreeNodeCacheState Get(Id64 id)
        {
            return _states[id];
        }

        public static void Set(Id64 id, TreeNodeCacheState state)
        {
            _states[id] = state;
        }
    }
}
