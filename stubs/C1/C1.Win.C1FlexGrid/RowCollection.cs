// Stands in for ComponentOne's C1.Win.C1FlexGrid.RowCollection: the rows of a grid (C1FlexGrid.Rows),
// the first Fixed of them being header rows.
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class RowCollection : RowColCollection<Row>
    {
        internal RowCollection(C1FlexGridBase grid) : base(grid, 20)
        {
        }

        internal override Row Create() => new Row(_grid);

        internal override void OnChanged(List<Row> gone)
        {
            _grid.OnRowsChanged();
        }

        /// <summary>Appends a node row of the given outline level.</summary>
        public Node AddNode(int level)
        {
            Row row = Add();
            row._level = level;
            row.IsNode = true;
            return row.Node;
        }
    }
}
