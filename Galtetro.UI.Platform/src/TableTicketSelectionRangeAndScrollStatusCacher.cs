using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The selection and scroll position of each table's ticket view, by table id; entries go
    /// when their table, project or tree node goes.
    /// </summary>
    public class TableTicketSelectionRangeAndScrollStatusCacher
    {
        static Dictionary<Id64, Tuple<CellRange, Point>> _tableStatusDic = new Dictionary<Id64, Tuple<CellRange, Point>>();

        /// <summary>
        /// Drops the entries of the tables this project holds.
        /// </summary>
        public static void RemoveTable(Project project)
        {
            foreach (var tableId in _tableStatusDic.Keys.ToList())
            {
                if (project.GetNodeById(tableId) != null)
                {
                    _tableStatusDic.Remove(tableId);
                }
            }
        }

        public static void RemoveTable(Id64 tableId)
        {
            _tableStatusDic.Remove(tableId);
        }

        /// <summary>
        /// A folder drops the entries of every table beneath it.
        /// </summary>
        public static void RemoveProjectHierarchyTreeNode(TreeNodeBase node)
        {
            var nodes = node is TreeDirectoryNode directory ? directory.GetDescendants() : new[] { node };
            foreach (var tableNode in nodes.OfType<TreeTableNode>())
            {
                RemoveTable(tableNode.Table.Id);
            }
        }
    }
}
