/*
 * Shows a single-column C1FlexGrid in a panel, either as a flat list of RowData items or as an
 * indented, collapsible tree of NavNode objects, and paints each cell itself with a rounded
 * highlight on the selected row. ShowRowList and ShowNodeTree only store the data.
 * PopuldateAllData then clears the grid, picks the render mode from the stored object's type and
 * fills the rows, each carrying its RowData in UserData. User selection reaches _selectedRow
 * through BodySelectionChanged, while TrySelectRow and CancelSelectRow set it from code with that
 * handler muted by a flag. Each of these paths may raise SelectedValueChangedHandle.
 */
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Galtetro.Model;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using Row = C1.Win.C1FlexGrid.Row;
using CellStyle = C1.Win.C1FlexGrid.CellStyle;

namespace Galtetro.UI.Platform
{
    public class GridListControl : System.Windows.Forms.Panel
    {
        /// <summary>
        /// One displayed item. DisplayText is what the painters draw, and IsRowValueEquals compares
        /// Value to decide whether a selection change is reported. TrySelectRow matches KeyData,
        /// and both selection and the tree click check treat its RowIndex as the item's grid row
        /// index.
        /// </summary>
        public class RowData
        {
            public string DisplayText;
            public Operand Value;
            public ListRowKeyData KeyData;
        }

        /// <summary>
        /// Input for tree mode. The node passed to ShowNodeTree acts as an invisible root, so only
        /// its descendants become rows, each parent directly above its children.
        /// </summary>
        public class NavNode
        {
            public string DisplayText;
            public Operand Value;
            public List<NavNode> ChildNodes = new List<NavNode>(); //此列表是空列表时代表这是叶节点

            /// <summary>
            /// Counts this node plus all of its descendants recursively. Example: a root with one
            /// leaf child and one child that has a leaf gives 1 + 1 + (1 + 1) = 4.
            /// PopuldateNodeTree subtracts one for the root, which makes 3 grid rows.
            /// </summary>
            public int GetRowCount()
            {
                int count = ChildNodes.Sum(c => c.GetRowCount());
                return count + 1;                
            }
        }

        /// <summary>
        /// Row is used for a flat list and for no data, NodeTree only when the stored data is a
        /// NavNode. Painting, expand/collapse and the click toggle all branch on it.
        /// </summary>
        public enum ListControlRenderMode
        {
            Row,
            NodeTree
        }

        /// <summary>
        /// 单行模式各行高度
        /// </summary>
        public int RowHeightOnRowMode = 35;

        /// <summary>
        /// 树形文档模式时的行高
        /// </summary>
        public int RowHeightOnTreeMode = 35;

        /// <summary>
        /// These colors are read at paint time, so after changing them ForceRepaint is enough and
        /// no repopulation is needed. The Selected pair applies to the cell the grid gives its
        /// Highlight style.
        /// </summary>
        public System.Drawing.Color NormalBackGroundColor = System.Drawing.Color.White;
        public System.Drawing.Color NormalTextColor = System.Drawing.Color.Black;
        public System.Drawing.Color SelectedBackGroundColor = System.Drawing.Color.Blue;
        public System.Drawing.Color SelectedTextColor = System.Drawing.Color.White;

        protected C1FlexGridEx _grid;
        protected object _needToShowData;//列出行组成的单列模式用List<RowData>，树形模式此处用NavNode
        /// <summary>
        /// Set by PopuldateAllData and reset to Row by ClearAllData, never by ShowRowList or
        /// ShowNodeTree.
        /// </summary>
        protected ListControlRenderMode _renderMode;

        /// <summary>
        /// The RowData object attached to the selected grid row, compared by reference; null when
        /// nothing is selected.
        /// </summary>
        protected RowData _selectedRow;
        protected List<RowData> _dataRowList;//选项行列表展开后，所有选项行拉平成一个列表

        /// <summary>
        /// 当前选中行的值类型数据
        /// </summary>
        public ListRowKeyData SelectedRowKey
        {
            get
            {
                if (_selectedRow != null)
                    return _selectedRow.KeyData;
                else
                    return null;
            }
        }

        public Operand SelectedRowValue
        {
            get
            {
                if (_selectedRow != null)
                    return _selectedRow.Value;
                else
                    return null;
            }
        }

        /// <summary>
        /// 此事件发生于选中行改变时
        /// </summary>
        public Action SelectedValueChangedHandle;
        public Action<MouseEventArgs> MouseDownEventHandle;

        /// <summary>
        /// 选中行发生点击动作之前选中的行
        /// </summary>
        RowData prePreSelectedRow = null;

        public ListControlRenderMode RenderMode
        {
            get
            {
                return _renderMode;
            }
        }

        public C1FlexGridEx GridControl
        {
            get { return _grid; }
        }

        /// <summary>
        /// True while TrySelectRow or CancelSelectRow move the grid selection, so
        /// BodySelectionChanged ignores the grid events those moves cause and overwrites neither
        /// _selectedRow nor prePreSelectedRow.
        /// </summary>
        bool _suspendSelectionChangeEvent = false;

        /// <summary>
        /// The grid starts read-only, with whole-row selection, one data column and no rows or
        /// headers. OwnerDrawCell does all the painting, and the two selection events feed the
        /// selection state.
        /// </summary>
        public GridListControl()
        {
            base.DoubleBuffered = true;
            base.AutoScroll = false;

            // The painters draw text with this panel font. The grid is given the same object only
            // once, below, so a later font change here affects painted text but not the grid's own
            // Font.
            base.Font = new System.Drawing.Font("微软雅黑", 9f);

            _grid = new C1FlexGridEx()
            {
                Dock = DockStyle.Fill,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
                AllowEditing = false,
                AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None,
                AllowFiltering = false,
                AllowResizing = AllowResizingEnum.None,
                AllowSorting = AllowSortingEnum.None,
                SelectionMode = SelectionModeEnum.Row,
                AllowAddNew = false,
                AllowDelete = false,
                FocusRect = FocusRectEnum.None,
                Font = this.Font,
            };
            _grid.OwnerDrawCell += _grid_OwnerDrawCell;
            _grid.BodySelectionChanged += _grid_BodySelectionChanged;
            _grid.MouseClick += _grid_MouseClick;
            _grid.MouseDown += _grid_MouseDown;
            // One column and no fixed rows or columns mean grid row i holds item i of the data,
            // which the RowIndex lookups depend on.
            _grid.Cols.Count = 1;
            _grid.Cols.Fixed = 0;

            _grid.Rows.Count = 0;
            _grid.Rows.Fixed = 0;

            _grid.Cols[0].DataType = typeof(string);
            _grid.Styles.Normal.WordWrap = false;
            this.Controls.Add(_grid);

        }

        /// <summary>
        /// 展开所有树节点
        /// </summary>
        public void ExpandAllNode()
        {
            // Does nothing outside tree mode, where rows are not nodes.
            if (_renderMode != ListControlRenderMode.NodeTree) return;

            // BeginUpdate defers repainting, so expanding many nodes draws once at EndUpdate.
            _grid.BeginUpdate();
            for (int i = 0; i < _grid.Rows.Count; ++i)
            {
                Node node = _grid.Rows[i].Node;
                node.Expanded = true;
            }
            _grid.EndUpdate(); 
        }

        /// <summary>
        /// 折叠所有树节点
        /// </summary>
        public void CollapseAllNode()
        {
            if (_renderMode != ListControlRenderMode.NodeTree) return;

            _grid.BeginUpdate();
            for (int i = 0; i < _grid.Rows.Count; ++i)
            {
                Node node = _grid.Rows[i].Node;
                // Collapsing every node, parents included, leaves only the top-level rows visible.
                node.Collapsed = true;
            }
            _grid.EndUpdate();
        }

        void _grid_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseDownEventHandle != null)
                MouseDownEventHandle(e);
        }

        /// <summary>
        /// In tree mode, a click on a cell toggles that node between collapsed and expanded. The
        /// toggle is skipped when the row selected before the latest selection change has the same
        /// RowIndex as the clicked row. Any exception here is swallowed and the click has no
        /// effect.
        /// </summary>
        void _grid_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (_renderMode == ListControlRenderMode.NodeTree)
                {
                    RowData preSelectedRow = prePreSelectedRow;

                    var hitinfo = _grid.HitTest();
                    if (hitinfo.Type == HitTestTypeEnum.Cell)
                    {
                        RowData row = _grid.Rows[hitinfo.Row].UserData as RowData;

                        // Comparing by KeyData.RowIndex works in tree mode because
                        // PopuldateNodeTree gives each row a RowIndex equal to its grid row.
                        if (preSelectedRow == null || preSelectedRow.KeyData.RowIndex != row.KeyData.RowIndex)
                        {
                            Node node = _grid.Rows[hitinfo.Row].Node;
                            node.Collapsed = !node.Collapsed;
                        }
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Records the previous row for the click toggle and reads the new row from the top of the
        /// grid selection. A change is reported only when the RowData reference changes and its
        /// value differs.
        /// </summary>
        void _grid_BodySelectionChanged(object sender, EventArgs e)
        {
            if (_suspendSelectionChangeEvent) return;

            try
            {
                prePreSelectedRow = _selectedRow;

                RowData oldRow, newRow;
                oldRow = _selectedRow;

                // Selection.r1 is the selection's top row. A negative index or one past the last
                // row means no selection, so _selectedRow becomes null.
                var row = _grid.Selection.r1;
                if (row < 0 || row >= _grid.Rows.Count)
                {
                    _selectedRow = null;
                }
                else
                {
                    _selectedRow = _grid.Rows[row].UserData as RowData;
                }

                newRow = _selectedRow;

                if (oldRow != newRow)
                {
                    if(SelectedValueChangedHandle!=null)
                    {
                        // A change to a different row still raises no event when both rows hold
                        // equal values; a change to or from no selection always counts as a
                        // change here.
                        if(!IsRowValueEquals(oldRow, newRow))
                            SelectedValueChangedHandle();
                    }

                }

                // Repaints so the old row loses the rounded highlight and the new row gains it.
                _grid.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chooses the painter by render mode. Both painters set e.Handled, so the grid's default
        /// drawing is skipped.
        /// </summary>
        void _grid_OwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            if (_renderMode == ListControlRenderMode.Row)
            {
                RenderInRowMode(e);
                 return;
            }
            if (_renderMode == ListControlRenderMode.NodeTree)
            {
                RenderInTreeMode(e);
                return;
            }
        }

        /// <summary>
        /// 以列表形式绘制单元格
        /// </summary>
        /// <param name="e"></param>
        protected void RenderInRowMode(OwnerDrawCellEventArgs e)
        {
            // StyleNew gives this cell its own style, so the color changes below do not alter the
            // shared Normal or Highlight styles.
            CellStyle style = _grid.GetCellRange(e.Row, e.Col).StyleNew;
            RowData rowData = _grid.Rows[e.Row].UserData as RowData;
            bool isSelectedItem = false;
            // The grid hands the selected cell its Highlight style, so comparing style names is
            // how the painter detects selection.
            if (e.Style.Name == _grid.Styles.Highlight.Name)
            {
                style.ForeColor = SelectedTextColor;
                style.BackColor = SelectedBackGroundColor;
                isSelectedItem = true;
            }
            else
            {
                style.ForeColor = NormalTextColor;
                style.BackColor = NormalBackGroundColor;
            }

            // The painted text always comes from RowData, not from the cell value stored by
            // SetData.
            e.Text = rowData.DisplayText;
            e.Style = style;

            // 获取单元格区域
            System.Drawing.Rectangle cellRect = _grid.GetCellRectCliped(e.Row, e.Col, false, false);

            // 绘制背景
            if (!isSelectedItem)
            {
                // Unselected cells get the grid's plain rectangular background in
                // NormalBackGroundColor; only the selected row is filled with a rounded rectangle.
                e.DrawCell(DrawCellFlags.Background);
            }
            else
            {
                // 绘制圆角背景
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                using (System.Drawing.SolidBrush bgBrush = new System.Drawing.SolidBrush(style.BackColor))
                using (System.Drawing.Drawing2D.GraphicsPath path = GetRoundRectanglePath(cellRect, 5))  // 5像素的圆角半径
                {
                    e.Graphics.FillPath(bgBrush, path);
                }
            }

            // 绘制文本（文本左缩进10像素）
            using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(style.ForeColor))
            {
                System.Drawing.Rectangle textRect = new System.Drawing.Rectangle(cellRect.Left, cellRect.Top, cellRect.Width, cellRect.Height);
                // Inflate(-10, 0) moves the left edge right by 10 and the right edge left by 10,
                // so a 200-pixel-wide cell leaves 180 pixels for text.
                textRect.Inflate(-10, 0);
                System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                sf.Alignment = System.Drawing.StringAlignment.Near; // 左对齐
                sf.LineAlignment = System.Drawing.StringAlignment.Center; // 垂直居中
                e.Graphics.DrawString(
                    e.Text,
                   this.Font,
                    textBrush,
                    textRect,
                    sf
                );
            }
            // Marks the cell as fully drawn so the grid adds nothing over it.
            e.Handled = true;
        }

        /// <summary>
        /// 以树形文档模式绘制单元格
        /// </summary>
        /// <param name="e"></param>
        protected void RenderInTreeMode(OwnerDrawCellEventArgs e)
        {
            CellStyle style = _grid.GetCellRange(e.Row, e.Col).StyleNew;
            Row gridRow = _grid.Rows[e.Row];
            RowData rowData = gridRow.UserData as RowData;
            bool isSelectedItem = false;
            if (e.Style.Name == _grid.Styles.Highlight.Name)
            {
                style.ForeColor = SelectedTextColor;
                style.BackColor = SelectedBackGroundColor;
                isSelectedItem = true;
            }
            else
            {
                style.ForeColor = NormalTextColor;
                style.BackColor = NormalBackGroundColor;
            }

            // Only rows with child nodes get a glyph before their text: ▼ when expanded and ▶ when
            // collapsed. Leaf rows show plain text. Tree.Style is None, so this glyph is the only
            // expand marker shown.
            if (gridRow.Node.Children > 0)
            {
                string expandText = "▼";
                string collapseText = "▶";
                if (gridRow.Node.Expanded == true)
                {
                    e.Text = expandText + rowData.DisplayText;

                }
                else
                {
                    e.Text = collapseText + rowData.DisplayText;
                }                
            }
            else
            {
                e.Text = rowData.DisplayText;
            }

            //背景和文本
            e.Style = style;
            // 获取单元格区域
            System.Drawing.Rectangle cellRect = _grid.GetCellRectCliped(e.Row, e.Col, false, false);

            // 绘制背景
            if (!isSelectedItem)
            {
                e.DrawCell(DrawCellFlags.Background);
            }
            else
            {
                // 绘制圆角背景
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                using (System.Drawing.SolidBrush bgBrush = new System.Drawing.SolidBrush(style.BackColor))
                using (System.Drawing.Drawing2D.GraphicsPath path = GetRoundRectanglePath(cellRect, 5))  // 5像素的圆角半径
                {
                    e.Graphics.FillPath(bgBrush, path);
                }
            }

            // 绘制文本（文本按节点层级左缩进）
            using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(style.ForeColor))
            {
                System.Drawing.Rectangle textRect = new System.Drawing.Rectangle(cellRect.Left, cellRect.Top, cellRect.Width, cellRect.Height);
                int leftoffset = 10;
                // The indent grows by 17 pixels per node level on top of a 10-pixel base. A
                // level-2 row starts its text 10 + 2 * 17 = 44 pixels in, and the rectangle
                // narrows by the same amount so its right edge stays put.
                if (gridRow.IsNode)
                {
                    leftoffset += gridRow.Node.Level * 17;
                }
                System.Drawing.Rectangle textRect2 = new System.Drawing.Rectangle(cellRect.Left + leftoffset, cellRect.Top, cellRect.Width - leftoffset, cellRect.Height);
                System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                sf.Alignment = System.Drawing.StringAlignment.Near; // 左对齐
                sf.LineAlignment = System.Drawing.StringAlignment.Center; // 垂直居中
                sf.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
                e.Graphics.DrawString(
                    e.Text,
                   this.Font,
                    textBrush,
                    textRect2,
                    sf
                );
            }
            e.Handled = true;
        }

        static protected bool IsRowValueEquals(RowData row1, RowData row2)
        {
            // Two nulls count as equal; a null on only one side counts as different, so moving to
            // or from no selection fires the change handler.
            if (row1 == null && row2 == null) return true;
            if (row1 == null || row2 == null) return false;
            if (row1.Value is null && !(row2.Value is null)) return false;
            if (!(row1.Value is null) && row2.Value is null) return false;
            // With both values present, equality is whatever Operand's Equal reports, converted to
            // bool.
            return row1.Value.Equal(row2.Value).ToBool().Value;
        }

        /// <summary>
        /// Builds the outline from four quarter-circle arcs of diameter 2 * radius, one per corner,
        /// going clockwise from the top-left; CloseFigure joins them with straight edges. With
        /// radius 5, each arc sits in a 10 by 10 square, the top-right one at (Right - 10, Y). Both
        /// callers dispose the returned path.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath GetRoundRectanglePath(System.Drawing.Rectangle rect, int radius = 5)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180, 90);
            path.AddArc(rect.Right - radius * 2, rect.Y, radius * 2, radius * 2, 270, 90);
            path.AddArc(rect.Right - radius * 2, rect.Bottom - radius * 2, radius * 2, radius * 2, 0, 90);
            path.AddArc(rect.X, rect.Bottom - radius * 2, radius * 2, radius * 2, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// grid难以监听表部样式更新，目前此处通过强制重绘解决
        /// </summary>
        public void ForceRepaint()
        {
            // Invalidating both the grid and the panel makes the next paint reread the color
            // fields and grid styles.
            _grid.Invalidate();
            this.Invalidate();
        }

        /// <summary>
        /// 删除所有节点和数据行，一般作为PopulateData的前置步骤
        /// </summary>
        public void ClearAllData()
        {
            // Grid rows stay on screen until PopuldateAllData clears them. With no stored data it
            // then leaves the grid empty.
            this._needToShowData = null;
            this._renderMode = ListControlRenderMode.Row;
        }

        /// <summary>
        /// 直接指定需要显示的行列表
        /// 如果行列表非空则以列表模式显示，空列表则显示为空白
        /// </summary>
        /// <param name="rowsList"></param>
        public void ShowRowList(List<RowData> rowsList)
        {            
            // Only stores the list, replacing any stored tree; nothing changes on screen until
            // PopuldateAllData. The list object itself later becomes _dataRowList.
            this._needToShowData = rowsList;
        }

        public void ShowNodeTree(NavNode rootNode)
        {
            // Only stores the root; PopuldateAllData later builds the rows from its descendants.
            this._needToShowData = rootNode;
        }

        /// <summary>
        /// 应用已输入的数据，执行列表填充和绘制
        /// </summary>
        public void PopuldateAllData()
        {           
            // Clearing rows first means every path below, including the early return for null
            // data, leaves no old rows behind.
            _grid.Rows.Count = 0;

            _grid.Styles.Alternate.Clear();
            _grid.Styles.EmptyArea.BackColor = System.Drawing.Color.Transparent;
            _grid.Styles.EmptyArea.Border.Style = C1.Win.C1FlexGrid.BorderStyleEnum.None;
            _grid.Styles.Normal.Border.Style= C1.Win.C1FlexGrid.BorderStyleEnum.None;
            _grid.BackColor = this.BackColor;

            _dataRowList = null;

            _renderMode = ListControlRenderMode.Row;
            if (_needToShowData == null) return;
            // The stored object's type decides the mode. A List<RowData> gives Row mode, a NavNode
            // gives NodeTree, and anything else leaves an empty grid in Row mode.
            List<RowData> dataRowsList = _needToShowData as List<RowData>;
            if (dataRowsList != null)
            {
                // An empty list still goes through PopuldateRowList, so _dataRowList becomes an
                // empty list rather than staying null.
                if (dataRowsList.Count == 0)
                {
                    _renderMode = ListControlRenderMode.Row;
                    PopuldateRowList(dataRowsList); // 使用空列表填充，确保清空旧数据
                }
                else
                {
                    _renderMode = ListControlRenderMode.Row;
                    PopuldateRowList(dataRowsList);
                }
            }
            else if (_needToShowData is NavNode)
            {
                _renderMode = ListControlRenderMode.NodeTree;
                PopuldateNodeTree((NavNode)_needToShowData);
            }
        }

        /// <summary>
        /// Sums HeightDisplay over every grid row; four rows of 35 pixels give 140.
        /// </summary>
        public int GetDataRowsTotalHeight()
        {
            int sumHeight = 0;
            for(int i=0;i<_grid.Rows.Count;i++)
            {
                sumHeight += _grid.Rows[i].HeightDisplay;
            }
            return sumHeight;
        }

        /// <summary>
        /// 以列表形式填充界面行为【显示文本】项的列表
        /// </summary>
        /// <param name="dataRowsList"></param>
        protected void PopuldateRowList(System.Collections.Generic.List<RowData> dataRowsList)
        {
            try
            {
                // BeginUpdate pairs with the EndUpdate in finally, so painting resumes even when
                // filling throws; the exception is only logged.
                _grid.BeginUpdate();
                
                _grid.Rows.Count = 0; // 清空旧数据

                _grid.ScrollBars = System.Windows.Forms.ScrollBars.Both;
                _grid.ExtendLastCol = true;

                _grid.Rows.Count = dataRowsList.Count;
                _grid.Rows.Fixed = 0;
                // Column -1 turns off the tree column for a flat list.
                _grid.Tree.Column = -1;

                int count = dataRowsList.Count;
                for (int i = 0; i < dataRowsList.Count; ++i)
                {
                    Row row = _grid.Rows[i];
                    row.Height = RowHeightOnRowMode;
                    // Each row keeps the caller's own RowData object, which selection reads back
                    // by reference. TrySelectRow selects the grid row named by KeyData.RowIndex,
                    // so that index is expected to equal i.
                    row.UserData = dataRowsList[i];
                    //清除可能的叶/节点标记
                    row.IsNode = false;
                    _grid.SetData(i, 0, dataRowsList[i].DisplayText);
                }

                // The caller's list becomes the lookup list for TrySelectRow.
                _dataRowList = dataRowsList;
            }
            catch (Exception ex)
            {
                Galtetro.UI.Controls.LogWriter.Log(ex, null);
            }
            finally
            {
                _grid.EndUpdate();
            }
        }

        protected void PopuldateNodeTree(NavNode rootNode)
        {            

            try
            {
                _grid.BeginUpdate();

                _grid.Rows.Count = 0; // 清空旧数据

                _grid.ScrollBars = System.Windows.Forms.ScrollBars.Both;
                _grid.ExtendLastCol = true;

                // The row count is all nodes minus the root, which gets no row.
                _grid.Rows.Count = rootNode.GetRowCount()-1; //内部额外包了一层虚根节点
                _grid.Rows.Fixed = 0;
                // TreeStyle None hides the grid's own tree lines and buttons; RenderInTreeMode
                // draws its own glyph and indent.
                _grid.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.None;
                _grid.Tree.Column = 0;
                int rowIndex = 0;
                int nodeLevel = 0;

                // 递归添加节点和子行
                void AddNode(NavNode node)
                {

                    // Adds rows depth-first in pre-order: a node takes the next row index and its
                    // children follow directly below, each one level deeper, so grid order matches
                    // the tree read top to bottom.
                    _grid.BodyGetRow(rowIndex).IsNode = true;
                    Node gridNode = _grid.BodyGetRow(rowIndex).Node;
                    gridNode.Level = nodeLevel;
                    // KeyData.RowIndex is set to the grid row the node occupies, which
                    // TrySelectRow and the click toggle rely on. The loop below reads this RowData
                    // back through each row's UserData.
                    gridNode.Key = new RowData() { DisplayText = node.DisplayText,Value=node.Value, KeyData = new ListRowKeyData() { DisplayText=node.DisplayText, RowIndex=rowIndex} };
                    rowIndex++;

                    // 递归添加子节点
                    foreach (NavNode child in node.ChildNodes)
                    {
                        // nodeLevel goes up before each child and back down after it, so it equals
                        // the depth being filled; children of the root are level 0.
                        nodeLevel++;
                        AddNode(child);
                        nodeLevel--;
                    }
                }

                foreach (NavNode childNode in rootNode.ChildNodes)
                {
                    AddNode(childNode);
                }
                // A second pass builds _dataRowList in row order, applies the tree row height and
                // expands every node, so a freshly filled tree is fully open.
                int totalRows = _grid.Rows.Count;
                _dataRowList = new List<RowData>(totalRows);
                for (int i = 0; i < totalRows; i++)
                {
                    Row row = _grid.Rows[i];
                    _dataRowList.Add(row.UserData as RowData);

                    row.Height = RowHeightOnTreeMode;
                    _grid.SetData(i, 0, _dataRowList[i].DisplayText);

                    if (row.IsNode)
                    {
                        row.Node.Expanded = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Galtetro.UI.Controls.LogWriter.Log(ex, null);
            }
            finally
            {
                _grid.EndUpdate();
            }

        }

        public void CancelSelectRow()
        {
            // Setting the flag first keeps Select(-1, -1) from re-entering BodySelectionChanged.
            // The handler is instead called directly, once, only if a row was selected, and
            // without a value comparison.
            _suspendSelectionChangeEvent = true;
            try
            {
                if (_selectedRow != null)
                {
                    _selectedRow = null;
                    if (SelectedValueChangedHandle != null)
                    {
                        SelectedValueChangedHandle();
                    }
                }

                _grid.Select(-1, -1);
                _grid.Invalidate();
            }
            catch
            {
            }
            finally
            {
                // finally clears the flag on every exit, so later user selections are reported
                // again.
                _suspendSelectionChangeEvent = false;
            }
        }

        /// <summary>
        /// 尝试使用外部传入的行标识数据定位行，目前只适用于单列返回和树形
        /// </summary>
        /// <param name="key"></param>
        public void TrySelectRow(ListRowKeyData key)
        {
            // Uses the same muting as CancelSelectRow: this method chooses the row, moves the grid
            // selection itself and reports the change once.
            _suspendSelectionChangeEvent = true;
            try
            {
                RowData oldRow, newRow;
                oldRow = _selectedRow;

                RowData foundRowData = null;
                // A null key picks the first grid row, if there is one. Otherwise the first exact
                // KeyData match wins (same text and row index), then the first row with the same
                // display text, else null, which clears the selection. Example: key ("B", 7), with
                // "B" now at row 2, falls back to the text match and selects row 2.
                void GetNewRowData(ListRowKeyData rowKey)
                {
                    if (rowKey == null)
                    {
                        if (_grid.Rows.Count > 0)
                        {
                            foundRowData = _grid.Rows[0].UserData as RowData;
                        }
                        return;
                    }

                    RowData newRowData = _dataRowList.FirstOrDefault(u => u.KeyData.Equals(rowKey));
                    if (newRowData != null)
                    {
                        foundRowData = newRowData;
                        return;
                    }

                    newRowData = _dataRowList.FirstOrDefault(u => string.Equals(u.KeyData.DisplayText, rowKey.DisplayText));
                    if (newRowData != null)
                    {
                        foundRowData = newRowData;
                        return;
                    }
                }
                GetNewRowData(key);

                // Asking for the row already selected returns here with no grid change and no
                // event; finally still clears the flag.
                if (_selectedRow == foundRowData)
                {
                    return;
                }

                _selectedRow = foundRowData;
                newRow = _selectedRow;

                if (foundRowData != null)
                {
                    // The grid row to select comes from the found row's KeyData.RowIndex.
                    _grid.SafeSelect(foundRowData.KeyData.RowIndex, 0, false);
                }
                else
                {
                    _grid.Select(-1, -1);
                }

                _grid.Invalidate();
                
                // As in BodySelectionChanged, a move to a different row with an equal value is not
                // reported.
                if (SelectedValueChangedHandle != null )
                {
                    if (!IsRowValueEquals(oldRow, newRow))
                        SelectedValueChangedHandle();
                }
                
            }
            catch
            {
            }
            finally
            {
                _suspendSelectionChangeEvent = false;
            }
        }

        /// <summary>
        /// Brings the selected cell into view. If the cell is not in the last row and its bottom
        /// edge touches or passes the grid's height, ScrollPosition.Y is reduced by that row's
        /// height; with a 200-pixel grid and a 35-pixel row whose bottom is at 210, Y drops by 35.
        /// Exceptions are ignored.
        /// </summary>
        public void ScrollSelectRowToView()
        {
            try
            {
                var range = _grid.Selection;
                int row = range.r1;
                int col = range.c1;


                // 1. 确保行可见（行索引和列索引都有效时）
                if (row >= 0 && col >= 0)
                {
                    _grid.ShowCell(row, col); 


                    if (row < _grid.Rows.Count - 1)
                    {
                        var rect = _grid.GetCellRect(row, col);
                        if (rect.Bottom >= _grid.Height)
                        {
                            var pos = _grid.ScrollPosition;
                            pos.Y -= rect.Height;
                            _grid.ScrollPosition = pos;
                        }
                    }
                }
                _grid.Invalidate();
            }
            catch (Exception)
            {
            }
        }   

    }

    /// <summary>
    /// A key for finding a row again after the data is rebuilt. TrySelectRow compares both fields
    /// first and then falls back to DisplayText alone.
    /// </summary>
    public class ListRowKeyData
    {
        public string DisplayText;
        public int RowIndex;

        /// <summary>
        /// True only for another ListRowKeyData with equal DisplayText (compared by value, null
        /// matching null) and the same RowIndex; any other object or null gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ListRowKeyData other = obj as ListRowKeyData;
            if (other != null)
            {
                if (this.DisplayText == other.DisplayText && this.RowIndex == other.RowIndex)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// ORs the text hash with RowIndex, since an int hashes to itself, so keys that are Equal
        /// always get equal hashes. A null DisplayText uses RowIndex alone, so index 3 hashes to 3.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.DisplayText != null)
            {
                return DisplayText.GetHashCode() | RowIndex.GetHashCode();
            }
            else
            {
                return RowIndex.GetHashCode();
            }
        }
    }


}
