using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Keeps the table grid's drawing in step with its table: the grid draws every cell from the
    /// table, so a new table or cells changed elsewhere (by another user) call for a redraw.
    /// </summary>
    public class FlexGridDecorator
    {
        readonly C1FlexGridEx _grid;

        public FlexGridDecorator(C1FlexGridEx grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// The grid now shows <paramref name="table"/>.
        /// </summary>
        public void SetTable(Table table)
        {
            SetDirty();
        }

        /// <summary>
        /// Cells changed outside the grid; they are drawn again.
        /// </summary>
        public void SetDirty()
        {
            _grid.Invalidate();
        }
    }
}
