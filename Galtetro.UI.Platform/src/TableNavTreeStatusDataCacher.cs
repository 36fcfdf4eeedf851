/*
 * Keeps a process-wide cache, per table id, of a navigation grid's scroll position and the
 * collapsed state of its tree nodes, so the grid can be put back as it was after it is rebuilt.
 * The Save methods create the table's entry on first use and fill only the parts they are asked
 * for. Restore applies whichever parts exist: collapse state first, then scroll position. Collapse
 * state is held as nested dictionaries keyed by node text, mirroring the grid's node hierarchy.
 * The Remove methods drop entries by project, table or tree node, and pass each removal on to
 * TableTicketSelectionRangeAndScrollStatusCacher.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util.BaseControls;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Row = C1.Win.C1FlexGrid.Row;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 数据项菜单导航数据缓存（发生修改删除操作后需要清除缓存）
    /// </summary>
    public class TableNavTreeStatusDataCacher
    {
        /// <summary>
        /// 表菜单树状态信息
        /// <key>为表Id，value为NavTreeStatusData:表示滚动位置和节点折叠信息</key>
        /// </summary>
        static Dictionary<Id64, NavTreeStatusData> _tableNavTreeStatusDataDic = new Dictionary<Id64, NavTreeStatusData>();

        /// <summary>
        /// Records only the scroll position; any collapse snapshot already cached for this table is
        /// left unchanged.
        /// </summary>
        public static void SaveNavTreeScrollData(Id64 tableId, TableNavGrid tableNavGrid)
        {
            NavTreeStatusData statusData;
            if (!_tableNavTreeStatusDataDic.TryGetValue(tableId, out statusData))
            {
                statusData = new NavTreeStatusData();
                _tableNavTreeStatusDataDic.Add(tableId, statusData);
            }
            if (statusData.ScrollData == null)
            {
                statusData.ScrollData = new NavTreeScrollStatusData();
            }
            statusData.ScrollData.SaveScrollData(tableNavGrid);
        }
        /// <summary>
        /// Records only the collapse state; any scroll position saved earlier for this table is
        /// kept.
        /// </summary>
        public static void SaveNavTreeCollapseStatusData(Id64 tableId, TableNavGrid tableNavGrid)
        {
            NavTreeStatusData statusData;
            if (!_tableNavTreeStatusDataDic.TryGetValue(tableId, out statusData))
            {
                statusData = new NavTreeStatusData();
                _tableNavTreeStatusDataDic.Add(tableId, statusData);
            }
            if (statusData.CollapseData == null)
            {
                statusData.CollapseData = new NavTreeCollapseStatusData();
            }
            statusData.CollapseData.SaveCollapseStatusData(tableNavGrid);
        }
        /// <summary>
        /// Records both parts in one call, creating whichever part is still null.
        /// </summary>
        public static void SaveNavTreeStatusData(Id64 tableId, TableNavGrid tableNavGrid)
        {
            NavTreeStatusData statusData;
            if (!_tableNavTreeStatusDataDic.TryGetValue(tableId, out statusData))
            {
                statusData = new NavTreeStatusData();
                _tableNavTreeStatusDataDic.Add(tableId, statusData);
            }
            if (statusData.ScrollData == null)
            {
                statusData.ScrollData = new NavTreeScrollStatusData();
            }
            if (statusData.CollapseData == null)
            {
                statusData.CollapseData = new NavTreeCollapseStatusData();
            }
            statusData.ScrollData.SaveScrollData(tableNavGrid);
            statusData.CollapseData.SaveCollapseStatusData(tableNavGrid);
        }
        /// <summary>
        /// A table that was never saved is left untouched. Collapse state is applied before the
        /// scroll position, so the saved offset lands on the final row layout rather than on one
        /// that the collapse changes then alter.
        /// </summary>
        public static void RestoreNavTreeStatusData(Id64 tableId, TableNavGrid tableNavGrid)
        {
            NavTreeStatusData statusData;
            if (!_tableNavTreeStatusDataDic.TryGetValue(tableId, out statusData))
            {
                return;
            }
            if (statusData.CollapseData != null)
            {
                statusData.CollapseData.RestoreCollapseStatusData(tableNavGrid);
            }
            if (statusData.ScrollData != null)
            {
                statusData.ScrollData.RestoreSrollData(tableNavGrid);
            }
        }
        /// <summary>
        /// 删除某个项目中各表的缓存记录
        /// </summary>
        /// <param name="project"></param>
        public static void RemoveTable(Model.Project project)
        {
            // The keys are copied to a list because removing entries while enumerating the
            // dictionary's live Keys collection would throw.
            var tableIds = _tableNavTreeStatusDataDic.Keys.ToList();
            foreach (var tableId in tableIds)
            {
                // An entry is dropped only when the project's GetNodeById returns a node for that
                // id; cached ids it does not resolve stay cached.
                if (project.GetNodeById(tableId) != null)
                {
                    _tableNavTreeStatusDataDic.Remove(tableId);
                }
            }
            TableTicketSelectionRangeAndScrollStatusCacher.RemoveTable(project);
        }
        /// <summary>
        /// Removing an id that is not cached is harmless, because Dictionary.Remove just returns
        /// false.
        /// </summary>
        public static void RemoveTable(Id64 tableId)
        {
            _tableNavTreeStatusDataDic.Remove(tableId);
            TableTicketSelectionRangeAndScrollStatusCacher.RemoveTable(tableId);
        }
        public static void RemoveProjectHierarchyTreeNode(TreeNodeBase node)
        {
            TableTicketSelectionRangeAndScrollStatusCacher.RemoveProjectHierarchyTreeNode(node);
            // A table node clears its own entry. A directory clears the entry of every descendant
            // table node. Any other node kind reaches only the other cacher.
            if (node is TreeTableNode node1)
            {
                RemoveTable(node1.Table.Id);
            }
            else if (node is TreeDirectoryNode node2)
            {
                foreach (var node3 in node2.GetDescendants().OfType<TreeTableNode>())
                {
                    RemoveTable(node3.Table.Id);
                }
            }
        }
        /// <summary>
        /// Per-table container. Either part stays null until the matching Save method runs, which
        /// is why Restore checks each part separately.
        /// </summary>
        class NavTreeStatusData
        {
            public NavTreeScrollStatusData ScrollData { get; set; }
            public NavTreeCollapseStatusData CollapseData { get; set; }
        }

        /// <summary>
        /// 数据项菜单滚动条位置
        /// </summary>
        class NavTreeScrollStatusData
        {
            public Point Position { get; set; }
            public void SaveScrollData(TableNavGrid tableNavGrid)
            {
                Position = tableNavGrid.View.ScrollPosition;
            }

            public void RestoreSrollData(TableNavGrid tableNavGrid)
            {
                tableNavGrid.View.ScrollPosition = Position;
            }
        }
        /// <summary>
        /// One node's collapsed flag, plus entries for its children keyed by their text.
        /// </summary>
        class TreeNodeCollapseStatusData
        {
            public Dictionary<string, TreeNodeCollapseStatusData> ChildCollapseStatus { get; set; } = new Dictionary<string, TreeNodeCollapseStatusData>();
            public bool IsCollapsed { get; set; }
        }

        /// <summary>
        /// 数据项菜单节点折叠状态
        /// </summary>
        class NavTreeCollapseStatusData
        {
            public Dictionary<string, TreeNodeCollapseStatusData> ChildCollapseStatus { get; set; } = new Dictionary<string, TreeNodeCollapseStatusData>();
            public void SaveCollapseStatusData(TableNavGrid tableNavGrid)
            {
                // Clearing first means the snapshot reflects only the grid as it is now; nodes
                // that have since disappeared are not carried over.
                ChildCollapseStatus.Clear();
                Galtetro.UI.Controls.C1FlexGridEx flex = tableNavGrid.View;
                int fixedRowCount = flex.Rows.Fixed;
                int rowCount = flex.Rows.Count;
                // Fixed header rows are skipped. Only level-0 node rows start a walk, because
                // deeper nodes are reached through the recursion over node.Nodes.
                for (int rowIndex = fixedRowCount; rowIndex < rowCount; rowIndex++)
                {
                    Row row = flex.Rows[rowIndex];
                    if (!row.IsNode)
                    {
                        continue;
                    }
                    Node node = row.Node;
                    if (node.Level == 0)
                    {
                        SaveNodeCollapseStatusData(ChildCollapseStatus, node);
                    }
                }
            }

            private void SaveNodeCollapseStatusData(Dictionary<string, TreeNodeCollapseStatusData> parentData, Node node)
            {
                // The cast assumes every node row's Key is a NavNode; any other key type throws
                // InvalidCastException.
                TableNavGrid.NavNode navNode = (TableNavGrid.NavNode)node.Key;
                string treeNodeKey = navNode.Text;
                // Sibling nodes with the same text share one key. For example, with two top-level
                // nodes both titled Orders, only the first is recorded and the second is skipped
                // along with its subtree. On restore, both take the first one's state.
                if (parentData.ContainsKey(treeNodeKey))
                {
                    return;
                }
                TreeNodeCollapseStatusData nodeStateData = new TreeNodeCollapseStatusData();
                nodeStateData.IsCollapsed = node.Collapsed;
                parentData.Add(treeNodeKey, nodeStateData);
                foreach (var child in node.Nodes)
                {
                    SaveNodeCollapseStatusData(nodeStateData.ChildCollapseStatus, child);
                }
            }

            public void RestoreCollapseStatusData(TableNavGrid tableNavGrid)
            {
                // BeginUpdate and EndUpdate wrap the loop so the grid is not redrawn after each
                // collapse change. The finally block makes sure EndUpdate runs even if a cast
                // throws partway through.
                tableNavGrid.View.BeginUpdate();
                try
                {
                    Galtetro.UI.Controls.C1FlexGridEx flex = tableNavGrid.View;
                    int fixedRowCount = flex.Rows.Fixed;
                    int rowCount = flex.Rows.Count;
                    // As when saving, each level-0 node row starts a recursive restore, and its
                    // descendants are handled through node.Nodes.
                    for (int rowIndex = fixedRowCount; rowIndex < rowCount; rowIndex++)
                    {
                        Row row = flex.Rows[rowIndex];
                        if (!row.IsNode)
                        {
                            continue;
                        }
                        Node node = row.Node;
                        if (node.Level == 0)
                        {
                            RestoreNodeCollapseStatusData(this.ChildCollapseStatus, node);
                        }
                    }
                }
                finally
                {
                    tableNavGrid.View.EndUpdate();
                }
            }

            private void RestoreNodeCollapseStatusData(Dictionary<string, TreeNodeCollapseStatusData> restoreData, Node node)
            {
                TableNavGrid.NavNode navNode = (TableNavGrid.NavNode)node.Key;
                string treeNodeKey = navNode.Text;
                // A node whose text is not in the snapshot keeps its current state. So do all of
                // its descendants, because the walk does not go below it.
                if (restoreData.TryGetValue(treeNodeKey, out TreeNodeCollapseStatusData nodeState))
                {
                    // The node's own flag is set only after its whole subtree has been restored.
                    foreach (var child in node.Nodes)
                    {
                        RestoreNodeCollapseStatusData(nodeState.ChildCollapseStatus, child);
                    }
                    node.Collapsed = nodeState.IsCollapsed;
                }
            }
        }
    }
}
