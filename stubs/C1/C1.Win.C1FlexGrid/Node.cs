// Stands in for ComponentOne's C1.Win.C1FlexGrid.Node: a row of the grid's outline tree. A node's
// children are the node rows below it, up to the next node of its level or higher.
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public class Node
    {
        readonly Row _row;

        internal Node(Row row)
        {
            _row = row;
        }

        public Row Row => _row;

        C1FlexGridBase Grid => _row._grid;

        public int Level
        {
            get { return _row._level; }
            set { _row._level = value; Grid.InvalidateLayout(); }
        }

        /// <summary>The node's key: its row's UserData.</summary>
        public object Key
        {
            get { return _row.UserData; }
            set { _row.UserData = value; }
        }

        public bool Collapsed
        {
            get { return _row._collapsed; }
            set { _row._collapsed = value; Grid.InvalidateLayout(); }
        }

        public bool Expanded
        {
            get { return !Collapsed; }
            set { Collapsed = !value; }
        }

        /// <summary>The direct child nodes.</summary>
        public Node[] Nodes
        {
            get
            {
                var list = new List<Node>();
                int end = SubtreeEnd();
                for (int i = _row.Index + 1; i < end; i++)
                {
                    Row r = Grid.Rows[i];
                    if (r.IsNode && r._level == _row._level + 1) list.Add(r.Node);
                }
                return list.ToArray();
            }
        }

        public int Children => Nodes.Length;

        public Node AddNode(NodeTypeEnum position, object data)
        {
            return AddNode(position, data, null, null);
        }

        /// <summary>Inserts a node row relative to this one; data goes to the tree column.</summary>
        public Node AddNode(NodeTypeEnum position, object data, object key, Image img)
        {
            int index, level;
            switch (position)
            {
                case NodeTypeEnum.FirstChild: index = _row.Index + 1; level = _row._level + 1; break;
                case NodeTypeEnum.LastChild: index = SubtreeEnd(); level = _row._level + 1; break;
                case NodeTypeEnum.PreviousSibling: index = _row.Index; level = _row._level; break;
                default: index = SubtreeEnd(); level = _row._level; break;
            }
            Row row = Grid.Rows.Insert(index);
            row._level = level;
            row.UserData = key;
            row.IsNode = true;
            int col = Grid.TreeColumnIndex;
            if (col >= 0)
            {
                Grid.SetData(index, col, data);
                if (img != null) Grid.SetCellImage(index, col, img);
            }
            return row.Node;
        }

        /// <summary>The index just past the last row of this node's subtree.</summary>
        int SubtreeEnd()
        {
            int i = _row.Index + 1;
            while (i < Grid.Rows.Count && !(Grid.Rows[i].IsNode && Grid.Rows[i]._level <= _row._level)) i++;
            return i;
        }
    }
}
