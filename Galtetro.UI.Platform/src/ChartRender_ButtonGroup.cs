/*
 * Turns a button-group card's data source into an ordered list of named buttons, then builds the
 * round buttons on the control and restores a selection. GetChartRenderSetting evaluates the
 * formula through a callback. The runtime type of the result picks how names and values are pulled
 * out, and names are de-duplicated in the order they are first met. The list is then cut to 50 and
 * may be sorted by fill direction. Render takes that setting object, rebuilds the control's
 * buttons with the palette colors and selects either the requested key or the key that was
 * selected before.
 */
using Galtetro.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.UI.Platform
{
    public class ChartRender_ButtonGroup
    {
        public static readonly string TT_Button = "button";

        /// <summary>
        /// 从图表属性中获取该图表的渲染设置对象,注意,必须保证图表完全初始化完毕,才能调用该方法
        /// </summary>
        public virtual ChartRenderSetting_ButtonGroup GetChartRenderSetting(ChartCard_AnNiuZu chartSetting
            , Func<string, Operand> dataSourceValueCalcCallback
            , Func<string, IsFillFormula> getFormulaFillInfoCallback)
        {
            ChartRenderSetting_ButtonGroup setting = new ChartRenderSetting_ButtonGroup();

            // If the result is null or of a type none of the branches handles, the button list
            // stays empty.
            Operand result = dataSourceValueCalcCallback(chartSetting.DataSourceFormula);
            List<ChartRenderSetting_ButtonGroup.ButtonSettingData> btnList = new List<ChartRenderSetting_ButtonGroup.ButtonSettingData>();
            // Names are shared by all branches and compared case-sensitively, so the first
            // occurrence of a name wins. Empty names are never added.
            HashSet<string> usedBtnName = new HashSet<string>();

            if (result is DataTableOperand dataTable)
            {
                // Only the first column is read, one candidate per row, in row order; a null cell
                // gives an empty name, which is then skipped.
                if (dataTable.ColsCount > 0)
                {
                    int cnt = dataTable.RowsCount;
                    for (int i = 0; i < cnt; i++)
                    {
                        Operand value = dataTable.GetCellValue(i, 0);
                        string btnName = value == null ? string.Empty : value.ToStringOp().Value;
                        object sortOrderValue = value == null ? string.Empty : value.Evaluate();

                        if (!usedBtnName.Contains(btnName) && !string.IsNullOrEmpty(btnName))
                        {
                            usedBtnName.Add(btnName);
                            btnList.Add(new ChartRenderSetting_ButtonGroup.ButtonSettingData
                            {
                                DisplayName = btnName,
                                Value = value,
                                SortOrderValue = sortOrderValue,
                            });
                        }
                    }
                }
            }
            else if (result is CellsOperand cellsOperand)
            {
                var cellList = cellsOperand.Cells;
                if (cellList != null)
                {
                    foreach (Cell cell in cellList)
                    {
                        // Cells that have a row are used only when it is a data row. A cell with
                        // no row is always used.
                        if (cell.Row == null || cell.Row.Role == RowRole.Data)
                        {
                            ValueOperand value = Cell.ChangeToValueOperand(cell.Value, cell.DisplayDataType);

                            // 按钮显示的 属性值显示不要用文本格式化, 必须用值显示否则 OEM软件 的‘按钮局域调拨’风格 功能 会显示不全 (这样显示整个按钮的主文本就会和 实际列显示 4K 分辨率下完全一致)
                            // 按钮显示的 属性值显示不要用文本格式化. 必须用值显示否则 OEM软件 的‘按钮局域调拨’功能 会显示不全 (这样显示整个按钮的主文本就会和 4K 分辨率下 实际列显示效果一模一样)
                            string btnName = cell.GetDisplayValue(true);
                            // The raw cell value is the sort key, so sorting follows the value
                            // rather than the displayed text.
                            object sortOrderValue = cell.Value;

                            if (!usedBtnName.Contains(btnName) && !string.IsNullOrEmpty(btnName))
                            {
                                usedBtnName.Add(btnName);
                                btnList.Add(new ChartRenderSetting_ButtonGroup.ButtonSettingData
                                {
                                    DisplayName = btnName,
                                    Value = value,
                                    SortOrderValue = sortOrderValue,
                                });
                            }
                        }
                    }
                }
            }
            else if (result is ValueSetOperand valueSetOperand)
            {
                List<Tuple<Row, ValueOperand>> stringSet = valueSetOperand.Set.ToList();
                // Sorting by row index puts the buttons in sheet row order whatever order the set
                // gives; every tuple needs a non-null row.
                stringSet.Sort((l, r) =>
                {
                    return l.Item1.Index.CompareTo(r.Item1.Index);
                });

                foreach (var target in stringSet)
                {
                    // 按钮显示的 属性值显示不要用文本格式化, 必须用值显示否则 OEM软件 的‘按钮局域调拨’风格 功能 会显示不全 (这样显示整个按钮的主文本就会和 实际列显示 4K 分辨率下完全一致)
                    string btnName = target.Item2.ToStringOp().ToString();
                    object sortOrderValue = target.Item2.Evaluate();
                    if (!usedBtnName.Contains(btnName) && !string.IsNullOrEmpty(btnName))
                    {
                        usedBtnName.Add(btnName);
                        btnList.Add(new ChartRenderSetting_ButtonGroup.ButtonSettingData()
                        {
                            DisplayName = btnName,
                            Value = target.Item2,
                            SortOrderValue = sortOrderValue,
                        });
                    }
                }
            }
            else if (result is StringOperand stringOp)
            {
                // The string is split on '|' with empty pieces dropped. "A||B|A" gives A and B,
                // because the second A is a duplicate. Spaces are kept, so " A" and "A" are
                // different buttons.
                string[] valueStrList = stringOp.Value == null ? new string[0] : stringOp.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var _btnName in valueStrList)
                {
                    string btnName = _btnName;
                    if (!usedBtnName.Contains(btnName) && !string.IsNullOrEmpty(btnName))
                    {
                        usedBtnName.Add(btnName);
                        btnList.Add(new ChartRenderSetting_ButtonGroup.ButtonSettingData
                        {
                            DisplayName = btnName,
                            Value = new StringOperand(_btnName),
                            SortOrderValue = _btnName,
                        });
                    }
                }
            }


            IsFillFormula fillInfo = getFormulaFillInfoCallback(chartSetting.DataSourceFormula);

            const int MaxButtonCount = 50;
            // The cut happens before sorting and keeps the first 50 in collection order. With 120
            // distinct values, only the first 50 collected are then sorted.
            if (btnList.Count > MaxButtonCount)
            {
                var _tmp = btnList;
                btnList = new List<ChartRenderSetting_ButtonGroup.ButtonSettingData>(MaxButtonCount);
                btnList.AddRange(_tmp.GetRange(0, MaxButtonCount));
            }

            if (fillInfo != null)
            {
                // Ascending is checked before descending; with neither flag set, or no fill info,
                // collection order is kept.
                if (fillInfo.IsLqAsc)
                {
                    btnList = btnList.OrderByCellValue(u => u.SortOrderValue).ToList();
                }
                else if (fillInfo.IsLqDesc)
                {
                    btnList = btnList.OrderByCellValueDescending(u => u.SortOrderValue).ToList();
                }
            }

            setting.ButtonList = btnList;
            setting.ChartColorSetting = ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;
            setting.ButtonWidth = chartSetting.ButtonWidth;
            setting.ButtonHeight = chartSetting.ButtonHeight;

            // A cache object of another type yields null here, and Render then keeps the control's
            // current selection.
            ButtonKeyData btnCacheData = chartSetting.RenderPanelInitCacheData as ButtonKeyData;
            setting.WantToSelectButton = btnCacheData;

            return setting;
        }

        /// <summary>
        /// 按照图表图表渲染属性渲染图表（图表初始化完毕后，执行该方法）
        /// 因为是用户的操作引起的数据变化渲染, 因此需要保持当前选中值
        /// </summary>
        public virtual void Render(ButtonGroupControl target, ChartRenderSetting_ButtonGroup renderSetting)
        {
            // Any exception inside is caught and dropped, so callers never get a failure from this
            // method.
            try
            {
                // The current selection is read before the buttons are replaced, so a user's
                // choice survives a data refresh unless the settings ask for a specific button.
                ButtonKeyData selectedValue = target.SelectedButtonKey;
                if (renderSetting.WantToSelectButton != null)
                {
                    selectedValue = renderSetting.WantToSelectButton;
                }

                target.ButtonWidth = renderSetting.ButtonWidth;
                target.ButtonHeight = renderSetting.ButtonHeight;
                target.BackColor = renderSetting.ChartColorSetting.ContainerPanelBackgroundColor;

                List<ButtonGroupElement_RoundButton> buttonList = new List<ButtonGroupElement_RoundButton>();
                for (int i = 0; i < renderSetting.ButtonList.Count; i++)
                {
                    ChartRenderSetting_ButtonGroup.ButtonSettingData button = renderSetting.ButtonList[i];

                    ButtonGroupElement_RoundButton roundBtn = new ButtonGroupElement_RoundButton(target);
                    roundBtn.CheckedBorderColor = renderSetting.ChartColorSetting.InputButton_SelectedBorderColor;
                    roundBtn.CheckedBackColor = renderSetting.ChartColorSetting.InputButton_SelectedBackgroundColor;
                    roundBtn.CheckedTextColor = renderSetting.ChartColorSetting.InputButton_SelectedTextColor;

                    // Unselected buttons take the chart panel color as their fill. Their outer
                    // back color matches the container, so the rounded corners blend in.
                    roundBtn.NormalBackColor = renderSetting.ChartColorSetting.ChartPanelBackgroundColor;
                    roundBtn.NormalBorderColor = renderSetting.ChartColorSetting.InputButton_UnSelectedBorderColor;
                    roundBtn.NormalTextColor = renderSetting.ChartColorSetting.InputButton_UnSelectedTextColor;
                    roundBtn.BackColor = renderSetting.ChartColorSetting.ContainerPanelBackgroundColor;

                    roundBtn.Text = button.DisplayName;
                    roundBtn.Value = button.Value;

                    buttonList.Add(roundBtn);
                }
                // The buttons are populated first so that the selection that follows can find its
                // key among the new ones.
                target.PopuldateButtonList(buttonList);
                target.TrySelectButton(selectedValue);
            }
            catch (Exception)
            {

            }
        }
    }
}
