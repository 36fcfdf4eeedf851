/*
 * Turns a list chart card's data source into grid rows or a node tree, then draws them on a
 * GridListControl. GetChartRenderSetting evaluates the card's data source formula through a
 * callback. Depending on the result type, it builds either a flat list of rows deduplicated by
 * display text or a NavNode tree. Flat lists are cut to 50 rows and may then be sorted, using fill
 * info from a second callback. Render then clears the grid, applies the palette colors and shows
 * the rows or the tree. It restores the selected row and, when cache data exists, node expansion
 * and scroll position.
 */
using C1.Win.C1FlexGrid;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Output of GetChartRenderSetting and input to Render. GetChartRenderSetting sets at most one
    /// of DataRowList and NavNodeTree, and Render checks DataRowList first.
    /// </summary>
    public class ChartRenderSetting_List
    {
        /// <summary>
        /// Saved panel state. When it is non-null, Render restores the selection from it instead of
        /// from the grid's current selection, and also restores expansion and scroll position.
        /// </summary>
        public ChartPanel_List_CacheData ChartInitCacheData;
        public List<RowSettingData> DataRowList = null;
        public GridListControl.NavNode NavNodeTree = null;
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;

        public ChartRenderSetting_List()
        {
            ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
        /// <summary>
        /// One list row. DisplayName is shown and is also the dedup key, Value is the operand bound
        /// to the grid row, and SortOrderValue is what ascending or descending ordering compares.
        /// </summary>
        public class RowSettingData
        {
            public string DisplayName;

            public Operand Value;
            public object SortOrderValue;
        }
    }
    public class ChartRender_List
    {
        /// <summary>
        /// Calls dataSourceValueCalcCallback once with the card's DataSourceFormula. It calls
        /// getFormulaFillInfoCallback only when a flat row list was built. A result of any type
        /// other than the five handled here leaves both DataRowList and NavNodeTree null.
        /// </summary>
        public virtual ChartRenderSetting_List GetChartRenderSetting(ChartCard_LieBiaoKuang chartSetting, Func<string, Operand> dataSourceValueCalcCallback
            , Func<string, IsFillFormula> getFormulaFillInfoCallback)
        {
            ChartRenderSetting_List result = new ChartRenderSetting_List();

            Operand dataSourceResult = dataSourceValueCalcCallback(chartSetting.DataSourceFormula);
            List<ChartRenderSetting_List.RowSettingData> dataRowList = null;
            GridListControl.NavNode navNodeTree = null;


            // Shared by all flat-list branches: a display text that is empty or already seen is
            // skipped, so the first occurrence wins. For example, texts "A", "B", "A", "" give two
            // rows, A and B.
            HashSet<string> displayNamesSet = new HashSet<string>();
            if (dataSourceResult is DataTableOperand dataTableOp)
            {
                dataRowList = new List<ChartRenderSetting_List.RowSettingData>();
                // A table with no columns yields an empty list rather than null, so the row cap
                // and sorting below still run.
                if (dataTableOp.ColsCount > 0)
                {
                    int rowCount = dataTableOp.RowsCount;

                    for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                    {
                        // Only the first column is read; the other columns have no effect on the
                        // list.
                        var firstColumnValueOp = dataTableOp.GetCellValue(rowIndex,0);

                        var displayText = firstColumnValueOp == null ? string.Empty : firstColumnValueOp.ToStringOp().Value;
                        // A null cell gets empty display text, so the empty check below drops it.
                        var orderValue = firstColumnValueOp == null ? string.Empty : firstColumnValueOp.Evaluate();
                        if (!displayNamesSet.Contains(displayText) && !string.IsNullOrEmpty(displayText))
                        {
                            displayNamesSet.Add(displayText);
                            dataRowList.Add(new ChartRenderSetting_List.RowSettingData()
                            {
                                DisplayName = displayText,
                                Value = firstColumnValueOp,
                                SortOrderValue = orderValue
                            });
                        }
                    }
                }
            }
            else if (dataSourceResult is CellsOperand cellsOp)
            {
                dataRowList = new List<ChartRenderSetting_List.RowSettingData>();

                var cellsList = cellsOp.Cells;
                if (cellsList != null)
                {
                    foreach (var cell in cellsList)
                    {
                        // Cells on rows with any role other than Detail are skipped; cells with no
                        // row are kept.
                        if (cell.Row == null || cell.Row.Role == RowRole.Detail)
                        {
                            // The bound value is converted to the display data type, and the
                            // display text comes from GetDisplayValue, so dedup works on formatted
                            // text.
                            var valueOp = Cell.ChangeToValueOperand(cell.Value, cell.DisplayDataType);
                            var displayText = cell.GetDisplayValue(true);
                            var orderValue = cell.Value;//cell.ValueDataType原始值，不是转换后
                            if (!displayNamesSet.Contains(displayText) && !string.IsNullOrEmpty(displayText))
                            {
                                displayNamesSet.Add(displayText);
                                dataRowList.Add(new ChartRenderSetting_List.RowSettingData()
                                {
                                    DisplayName = displayText,
                                    Value = valueOp,
                                    SortOrderValue = orderValue
                                });
                            }
                        }
                    }
                }
            }
            else if (dataSourceResult is ValueSetOperand valueSetOp)
            {
                dataRowList = new List<ChartRenderSetting_List.RowSettingData>();
                // Items are sorted by the Index of their first element before dedup, so when two
                // items share display text, the one with the lower index is kept.
                var set = valueSetOp.Set.ToList();
                set.Sort((l, r) =>
                {
                    var res = l.Item1.Index.CompareTo(r.Item1.Index);
                    return res;
                });
                foreach (var item in set)
                {
                    var displayText = item.Item2.ToStringOp().ToString();
                    var orderValue = item.Item2.Evaluate();
                    if (!displayNamesSet.Contains(displayText) && !string.IsNullOrEmpty(displayText))
                    {
                        displayNamesSet.Add(displayText);
                        dataRowList.Add(new ChartRenderSetting_List.RowSettingData()
                        {
                            DisplayName = displayText,
                            Value = item.Item2,
                            SortOrderValue = orderValue
                        });
                    }
                }
            }
            else if (dataSourceResult is TreeListOperand treeListOp)
            {
                // Tree results skip dedup, the row cap and sorting. An empty root node holds the
                // converted roots.
                navNodeTree = new GridListControl.NavNode();
                AddChildNode(navNodeTree, treeListOp.Roots);
            }
            else if (dataSourceResult is StringOperand strOp)
            {
                dataRowList = new List<ChartRenderSetting_List.RowSettingData>();
                // A null string gives no rows. Otherwise the text is split on '|' and empty pieces
                // are dropped; for example, "x||y|x" gives rows x and y.
                var strArray = strOp.Value == null ? new string[] { } : strOp.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var str in strArray)
                {
                    var displayText = str;
                    if (!displayNamesSet.Contains(displayText) && !string.IsNullOrEmpty(displayText))
                    {
                        displayNamesSet.Add(displayText);
                        dataRowList.Add(new ChartRenderSetting_List.RowSettingData()
                        {
                            DisplayName = displayText,
                            Value = new StringOperand(str),
                            SortOrderValue = str
                        });
                    }
                }
            }
            if (dataRowList != null)
            {
                // The cap is applied before sorting, so with 80 rows the first 50 in source order
                // are kept and only those are sorted.
                var maxBindRowCount = 50;
                if (dataRowList.Count > maxBindRowCount)
                {
                    var oldDataList = dataRowList;
                    dataRowList = new List<ChartRenderSetting_List.RowSettingData>(maxBindRowCount);
                    dataRowList.AddRange(oldDataList.GetRange(0, maxBindRowCount));
                }
                // With no fill info, or with neither ascending nor descending set, rows stay in
                // source order (for value sets, that is the Index order).
                var formulaFillInfo = getFormulaFillInfoCallback(chartSetting.DataSourceFormula);
                if (formulaFillInfo != null)
                {
                    if (formulaFillInfo.IsLqAsc)
                    {
                        dataRowList = dataRowList.OrderByCellValue(u => u.SortOrderValue).ToList();
                    }
                    else if (formulaFillInfo.IsLqDesc)
                    {
                        dataRowList = dataRowList.OrderByCellValueDescending(u => u.SortOrderValue).ToList();
                    }
                }
            }

            result.DataRowList = dataRowList;
            result.NavNodeTree = navNodeTree;
            // Replaces the default palette set by the constructor with the palette of the card's
            // own style.
            result.ChartColorSetting = ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;
            // Null when the card has no cache data or when it is not ChartPanel_List_CacheData.
            result.ChartInitCacheData = chartSetting.RenderPanelInitCacheData as ChartPanel_List_CacheData;
            return result;
        }

        /// <summary>
        /// Recursively copies each tree node's Text and Value into a new NavNode child under node,
        /// keeping order. A null or empty child list ends that branch.
        /// </summary>
        private void AddChildNode(GridListControl.NavNode node, List<TreeListNode> childList)
        {
            if (childList == null || childList.Count == 0)
                return;

            foreach (var item in childList)
            {
                var nodeChild = new GridListControl.NavNode();
                nodeChild.DisplayText = item.Text;
                nodeChild.Value = item.Value;
                node.ChildNodes.Add(nodeChild);
                AddChildNode(nodeChild, item.Children);
            }

        }
        public virtual void Render(GridListControl target, ChartRenderSetting_List renderSetting)
        {
            try
            {
                // The current selection is captured before ClearAllData so it can be reselected
                // after repopulating; cache data, when present, overrides it.
                ListRowKeyData selectedKeyData = target.SelectedRowKey;
                if (renderSetting.ChartInitCacheData != null)
                {
                    selectedKeyData = renderSetting.ChartInitCacheData.SelectedRowKey;
                }
                target.ClearAllData();
                target.BackColor = renderSetting.ChartColorSetting.ChartPanelBackgroundColor;
                target.NormalBackGroundColor = renderSetting.ChartColorSetting.InputButton_UnSelectedBackgroundColor;
                target.NormalTextColor = renderSetting.ChartColorSetting.InputButton_UnSelectedTextColor;
                target.SelectedBackGroundColor = renderSetting.ChartColorSetting.InputButton_SelectedBackgroundColor;
                target.SelectedTextColor = renderSetting.ChartColorSetting.InputButton_SelectedTextColor;

                if (renderSetting.DataRowList != null)
                {
                    var rowDataList = new List<GridListControl.RowData>();
                    for (int i = 0; i < renderSetting.DataRowList.Count; i++)
                    {
                        var rowSettingData = renderSetting.DataRowList[i];
                        var gridRowData = new GridListControl.RowData();
                        gridRowData.DisplayText = rowSettingData.DisplayName;
                        gridRowData.Value = rowSettingData.Value;
                        // Each row's key pairs its display name with its position i in
                        // DataRowList, which is the order after capping and sorting.
                        gridRowData.KeyData = new ListRowKeyData()
                        {
                            DisplayText = rowSettingData.DisplayName,
                            RowIndex = i
                        };
                        rowDataList.Add(gridRowData);
                    }
                    target.ShowRowList(rowDataList);
                }
                else if (renderSetting.NavNodeTree != null)
                {
                    target.ShowNodeTree(renderSetting.NavNodeTree);
                }
                // Population happens only after the row list or tree is handed over, and
                // reselection is tried only after population.
                target.PopuldateAllData();
                target.TrySelectRow(selectedKeyData);

                if (renderSetting.ChartInitCacheData != null)
                {
                    if (renderSetting.ChartInitCacheData.RowExpandStatus != null)
                    {
                        C1FlexGridEx gridControl = target.GridControl;
                        // Each saved expand entry pairs a grid row index with an expanded flag.
                        // Indexes outside 0 to rowCount-1 and rows that are not nodes are ignored;
                        // with 10 rows, for example, an entry (12, true) does nothing.
                        int rowCount = gridControl.Rows.Count;
                        //树列表
                        if (target.RenderMode == GridListControl.ListControlRenderMode.NodeTree)
                        {
                            foreach (var expandStatus in renderSetting.ChartInitCacheData.RowExpandStatus)
                            {
                                var index = expandStatus.Item1;
                                if (index >= 0 && index < rowCount)
                                {
                                    C1.Win.C1FlexGrid.Row row = gridControl.Rows[index];
                                    if (row.IsNode)
                                    {
                                        row.Node.Expanded = expandStatus.Item2;
                                    }
                                }
                            }
                        }
                    }
                    // Scroll position is restored whenever cache data exists, even in list mode or
                    // without expand status. It is applied last, after expansion has changed the
                    // row layout.
                    target.GridControl.ScrollPosition = renderSetting.ChartInitCacheData.GridControlScrollPostion;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
