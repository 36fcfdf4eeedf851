using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The view state kept for one tree node while another node is open: its scroll position and
    /// its selection (anchor row and column in X and Y, cursor row and column in Width and Height).
    /// </summary>
    public class TreeNodeCacheState
    {
        public TreeNodeCacheKind Kind { get; set; }

        public Point ScrollPosition { get; set; }

        public Rectangle Selection { get; set; }
    }
}
