/*
 * Builds a fixed catalogue of chart color styles once, through a static singleton. Its protected
 * constructor first registers sixteen named styles, each with a preview image resized to 130×80.
 * It then attaches a color palette to each style by looking the style up by id. The public static
 * getters all read that one list: by id (returning null, or falling back to the first style), the
 * first entry as the default, or the whole list. Each palette is filled by a callback that sets
 * literal colors first and then derives the remaining control colors from them, so the order of
 * assignments inside a callback matters.
 */
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表样式管理类
    /// </summary>
    public class ChartStyleManager
    {
        #region 属性

        /// <summary>
        /// 获取图表样式设置
        /// </summary>
        /// <param name="styleId">样式Id</param>
        public static ChartStyleSetting GetChartStyleSetting(int styleId)
        {
            // Linear search over the registered styles, matching the int value of a ChartStyleId.
            // It returns null when no style has that id: for example, 15 finds 科技暗夜 but 16 finds
            // nothing. If two styles were registered with the same id, the one registered earlier
            // wins.
            var result = g_instance._chartStyleList.FirstOrDefault(u => u.StyleId == styleId);
            return result;
        }

        /// <summary>
        /// 获取图表样式设置
        /// </summary>
        public static ChartStyleSetting GetDefaultChartStyleSetting()
        {
            // Index 0 is whichever style was registered first, which is 冰清亮蓝 with id 0 here. This
            // works because the constructor registers styles before any getter can run; on an
            // empty list this indexer would throw ArgumentOutOfRangeException.
            return g_instance._chartStyleList[0];
        }

        /// <summary>
        /// 获取不为空的图表样式设置
        /// </summary>
        /// <param name="styleId">样式Id</param>
        public static ChartStyleSetting GetNotNullChartStyleSetting(int styleId)
        {
            // Same lookup as GetChartStyleSetting, but a miss falls back to the default style, so
            // callers get a usable setting for any int.
            var result = g_instance._chartStyleList.FirstOrDefault(u => u.StyleId == styleId);
            if (result == null)
            {
                // For example, an id of -1 or 99 yields 冰清亮蓝, whose palette is set in the
                // constructor. Callers therefore cannot tell whether their id was found without
                // comparing StyleId.
                result = GetDefaultChartStyleSetting();
            }
            return result;
        }

        /// <summary>
        /// 获取所有支持的图表样式
        /// </summary>
        public static IEnumerable<ChartStyleSetting> GetAllChartStyles()
        {
            // Hands out the live internal list typed as IEnumerable, not a copy, in registration
            // order. The settings and palettes it yields are the same objects every getter
            // returns, so writing to a palette's public fields changes what all later callers see.
            return g_instance._chartStyleList;
        }

        #endregion

        #region 构造

        /// <summary>
        /// The single shared instance. Its initializer runs the whole constructor, including
        /// sixteen image resizes, before the field is first read. The field is protected and not
        /// readonly, and the getters read only this field. A separately constructed derived
        /// instance therefore stays invisible to them unless it is assigned here.
        /// </summary>
        protected static ChartStyleManager g_instance = new ChartStyleManager();

        /// <summary>
        /// Holds the styles in registration order. Position 0 is the default, and every lookup
        /// scans this list by StyleId.
        /// </summary>
        private List<ChartStyleSetting> _chartStyleList;

        /// <summary>
        /// 默认构造
        /// </summary>
        protected ChartStyleManager()
        {
            // The list must exist before RegistChartStyle adds to it. Styles must also be
            // registered before SetChartStyleColor runs, because palette assignment skips ids it
            // cannot find.
            _chartStyleList = new List<ChartStyleSetting>();
            // Registration order alone decides the default style and the order GetAllChartStyles
            // yields. The display name is passed separately from the enum member, so the two are
            // not tied together by code.
            RegistChartStyle("冰清亮蓝", ChartStyleId.冰清亮蓝, Resources.chartStyle_BingQingLiangLan);
            RegistChartStyle("墨染雅青", ChartStyleId.墨染雅青, Resources.chartStyle_MoRanYaQing);
            RegistChartStyle("春苔翠绿", ChartStyleId.春苔翠绿, Resources.chartStyle_ChunTaiCuiLv);
            RegistChartStyle("深空秘蓝", ChartStyleId.深空秘蓝, Resources.chartStyle_ShenKongMiLan);
            RegistChartStyle("清新浅绿", ChartStyleId.清新浅绿, Resources.chartStyle_QingXinQianLv);
            RegistChartStyle("落日余晖", ChartStyleId.落日余晖, Resources.chartStyle_LuoRiYuHui);
            RegistChartStyle("莫兰灰粉", ChartStyleId.莫兰灰粉, Resources.chartStyle_MoLanHuiFen);
            RegistChartStyle("花香幽紫", ChartStyleId.花香幽紫, Resources.chartStyle_DingXiangYouZi);
            RegistChartStyle("国风正红", ChartStyleId.国风正红, Resources.chartStyle_GuoFengZhengHong);
            RegistChartStyle("暖阳麦穗", ChartStyleId.暖阳麦穗, Resources.chartStyle_NuanYangMaiSui);
            RegistChartStyle("艳丽玫红", ChartStyleId.艳丽玫红, Resources.chartStyle_YanLiMeiHong);
            RegistChartStyle("温暖栗棕", ChartStyleId.温暖栗棕, Resources.chartStyle_WenNuanLvZong);
            RegistChartStyle("暮染酒红", ChartStyleId.暮染酒红, Resources.chartStyle_MuRanJiuHong);
            RegistChartStyle("工业冷灰", ChartStyleId.工业冷灰, Resources.chartStyle_GongYeLengHui);
            RegistChartStyle("珊瑚粉橘", ChartStyleId.珊瑚粉橘, Resources.chartStyle_ShanHuFenJu);
            // Registered last, but its palette is set fifth below. This is harmless because
            // SetChartStyleColor finds styles by id, not by position.
            RegistChartStyle("科技暗夜", ChartStyleId.科技暗夜, Resources.chartStyle_KeJiAnYe);

            // Each palette is fully built by its callback inside the ChartStyleColorPalette
            // constructor before SetChartStyleColor stores it. The palette is then attached to the
            // registered style with the same id.
            SetChartStyleColor(ChartStyleId.冰清亮蓝, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#EBF3FD");//容器背景色
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");//图表背景色
                u.DefaultTextColor = GetColor("#303133");
                // Ten series colors. Index 0 is also reused below for hover and page-button
                // accents, so the array must be non-empty and assigned before those lines. In
                // every palette here, entry 0 carries the same RGB as
                // InputList_SelectedBackgroundColor. These are separate literals, so changing one
                // does not update the other.
                u.SeriesColor = GetColors(new string[] { "#1783D9", "#67C23A", "#E6A23C", "#F56C6C", "#5C6BC0", "#36CBCB", "#B37FEB", "#FF85C0", "#FFD666", "#26A69A" });
                u.AxisLabelColor = GetColor("#8492A6");
                u.XAxixLineColor = GetColor("#C0C4CC");
                u.YAixGridLineColor = GetColor("#D4D9E2");
                u.KPIValueColor = GetColor("#2C6FBF");
                u.KPITitleColor = GetColor("#909399");
                // Same value as SeriesColor[1]. It is repeated as a literal rather than read from
                // the array.
                u.KPITrendColor = GetColor("#67C23A");

                u.InputButton_UnSelectedBorderColor = GetColor("#DCDFE6");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#1783D9");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#606266");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#6D6E6F");
                // Same RGB as DefaultTextColor (#303133 is 48, 49, 51). The same pairing holds in
                // every palette below, written as FromArgb instead of a hex string.
                u.TitleControlTextColor = Color.FromArgb(255, 48, 49, 51);
                // Equals YAixGridLineColor (#D4D9E2 is 212, 217, 226). Every palette in this
                // constructor keeps its panel border equal to its grid line color.
                u.ChartPanelBorderColor = Color.FromArgb(255, 212, 217, 226);
                // Unselected list items and buttons get no fill of their own, so whatever lies
                // beneath them shows through.
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                // From here on, values are copied from fields set above. Color is a struct, so
                // each assignment copies the current value. Moving any of these lines above its
                // source would copy the default, empty Color instead. Later changes to a source
                // field do not carry over.
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                // 0.3 opacity over the selected list color. For #1783D9, 255 × 0.3 = 76.5
                // truncates to 76, giving ARGB (76, 23, 131, 217).
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                // The selected button border is the same translucent color as its fill, so no
                // separate outline shows.
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                // Selected buttons keep the unselected list text color rather than
                // InputList_SelectedTextColor. The translucent fill stays behind ordinary text.
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                // Hover border takes the first series color, which matches the selected list
                // background.
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                // Selected page buttons reuse the opaque list selection colors for fill, text and
                // border.
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                // 0.25 opacity over SeriesColor[0]. For #1783D9, 255 × 0.25 = 63.75 truncates to
                // 63, giving ARGB (63, 23, 131, 217).
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                // The hover border equals the hover fill, just as the selected input button border
                // equals its fill.
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same layout as 冰清亮蓝: literal colors first, then the identical derived block. Only
            // the hex values differ.
            SetChartStyleColor(ChartStyleId.墨染雅青, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#EEF5F6");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#1F3A3E");
                // KPITrendColor below repeats entry 4 of this list (#51CF66).
                u.SeriesColor = GetColors(new string[] { "#2696A3", "#E8590C", "#7048E8", "#FCC419", "#51CF66", "#F06595", "#339AF0", "#34495E", "#20C997", "#868E96" });
                u.AxisLabelColor = GetColor("#6E969C");
                u.XAxixLineColor = GetColor("#C5DBE0");
                u.YAixGridLineColor = GetColor("#CDDDE0");
                u.KPIValueColor = GetColor("#1B7A85");
                u.KPITitleColor = GetColor("#3D9AA5");
                u.KPITrendColor = GetColor("#51CF66");

                u.InputButton_UnSelectedBorderColor = GetColor("#B0CED4");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#2696A3");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#4A6A6E");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#617477");
                u.TitleControlTextColor = Color.FromArgb(255, 31, 58, 62);
                u.ChartPanelBorderColor = Color.FromArgb(255, 205, 221, 224);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. Its derived lines must stay below the literal assignments for
            // the reasons given in the first palette.
            SetChartStyleColor(ChartStyleId.春苔翠绿, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F0F7F2");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#1A3A28");
                u.SeriesColor = GetColors(new string[] { "#217345", "#E64980", "#F59F00", "#1C7ED6", "#FF922B", "#7048E8", "#20C997", "#845EF7", "#34495E", "#1098AD" });
                u.AxisLabelColor = GetColor("#6B9E7F");
                u.XAxixLineColor = GetColor("#C8E0CF");
                u.YAixGridLineColor = GetColor("#D0E4D7");
                u.KPIValueColor = GetColor("#185C38");
                u.KPITitleColor = GetColor("#3D9460");
                // Same value as SeriesColor[4], repeated as a literal.
                u.KPITrendColor = GetColor("#FF922B");

                u.InputButton_UnSelectedBorderColor = GetColor("#B5D8BF");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#217345");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#3E6B4E");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#5D7467");
                u.TitleControlTextColor = Color.FromArgb(255, 26, 58, 40);
                u.ChartPanelBorderColor = Color.FromArgb(255, 208, 228, 215);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. KPITrendColor here repeats SeriesColor[3].
            SetChartStyleColor(ChartStyleId.深空秘蓝, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#EDF2F9");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#1E3352");
                u.SeriesColor = GetColors(new string[] { "#2B579A", "#F28C28", "#E64980", "#40C057", "#FCC419", "#845EF7", "#22B8CF", "#34495E", "#1864AB", "#94D82D" });
                u.AxisLabelColor = GetColor("#6E84A3");
                u.XAxixLineColor = GetColor("#C6D4E5");
                u.YAixGridLineColor = GetColor("#CDD8E8");
                u.KPIValueColor = GetColor("#1D3F6F");
                // Shares its value with AxisLabelColor above. The two are separate literals, not
                // linked.
                u.KPITitleColor = GetColor("#6E84A3");
                u.KPITrendColor = GetColor("#40C057");

                u.InputButton_UnSelectedBorderColor = GetColor("#B8C9DE");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#2B579A");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#4A6080");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#606F85");
                u.TitleControlTextColor = Color.FromArgb(255, 30, 51, 82);
                u.ChartPanelBorderColor = Color.FromArgb(255, 205, 216, 232);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // The only palette with a dark container and chart background. It is set fifth
            // although registered last; only the id lookup matters.
            SetChartStyleColor(ChartStyleId.科技暗夜, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#1F1F1F");
                u.ChartPanelBackgroundColor = GetColor("#2A2A2A");
                u.DefaultTextColor = GetColor("#E0E0E0");
                u.SeriesColor = GetColors(new string[] { "#36CBCB", "#4ECB73", "#FBD437", "#F2637B", "#975FE4", "#FF7A45", "#69C0FF", "#95DE64", "#C7A5FF", "#FF9EC6" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                u.XAxixLineColor = GetColor("#595959");
                u.YAixGridLineColor = GetColor("#434343");
                // Pure white KPI values, against the #2A2A2A chart background.
                u.KPIValueColor = GetColor("#FFFFFF");
                u.KPITitleColor = GetColor("#8C8C8C");
                u.KPITrendColor = GetColor("#4ECB73");

                u.InputButton_UnSelectedBorderColor = GetColor("#3C3C3C");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#36CBCB");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#B0B0B0");//输入项未选中的文本色;
                // Selected text is dark here, equal to ContainerPanelBackgroundColor, because the
                // selected background is the light #36CBCB. In the light palettes, by contrast,
                // selected text is mostly white.
                u.InputList_SelectedTextColor = GetColor("#1F1F1F");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#A9A9A9");
                u.TitleControlTextColor = Color.FromArgb(255, 224, 224, 224);
                u.ChartPanelBorderColor = Color.FromArgb(255, 67, 67, 67);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. KPITrendColor equals SeriesColor[0], and the X axis line, grid
            // and panel border all resolve to #D9D9D9.
            SetChartStyleColor(ChartStyleId.清新浅绿, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F6FFED");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#262626");
                u.SeriesColor = GetColors(new string[] { "#52C41A", "#13C2C2", "#FAAD14", "#F5222D", "#722ED1", "#1890FF", "#FA541C", "#EB2F96", "#A0D911", "#7C4DFF" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                // Same hex as the grid line below. ChartPanelBorderColor's 217, 217, 217 is that
                // gray too.
                u.XAxixLineColor = GetColor("#D9D9D9");
                u.YAixGridLineColor = GetColor("#D9D9D9");
                u.KPIValueColor = GetColor("#1E6E1E");
                u.KPITitleColor = GetColor("#73D13D");
                u.KPITrendColor = GetColor("#52C41A");

                u.InputButton_UnSelectedBorderColor = GetColor("#D9F7BE");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#52C41A");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#666666");
                u.TitleControlTextColor = Color.FromArgb(255, 38, 38, 38);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 217, 217);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout, sharing the #D9D9D9 axis, grid and border grays with 清新浅绿.
            SetChartStyleColor(ChartStyleId.落日余晖, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#FFF7E6");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#262626");
                u.SeriesColor = GetColors(new string[] { "#FA8C16", "#F5222D", "#FADB14", "#1890FF", "#13C2C2", "#722ED1", "#EB2F96", "#2F54EB", "#52C41A", "#7C4DFF" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                u.XAxixLineColor = GetColor("#D9D9D9");
                u.YAixGridLineColor = GetColor("#D9D9D9");
                u.KPIValueColor = GetColor("#B86E00");
                u.KPITitleColor = GetColor("#D48806");
                // Same value as SeriesColor[1].
                u.KPITrendColor = GetColor("#F5222D");

                u.InputButton_UnSelectedBorderColor = GetColor("#FFE7BA");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#FA8C16");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#666666");
                u.TitleControlTextColor = Color.FromArgb(255, 38, 38, 38);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 217, 217);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. The X axis line and grid share #D9CEC8, which the panel border
            // also equals (217, 206, 200).
            SetChartStyleColor(ChartStyleId.莫兰灰粉, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F2ECE8");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#4A3332");
                u.SeriesColor = GetColors(new string[] { "#C4727F", "#9AA5B4", "#C2A65A", "#6B9E8A", "#B08DBF", "#D4956A", "#9E8B8B", "#A4D0C0", "#D4B8C0", "#7A9E99" });
                // KPITitleColor below uses this same #8C7A77. KPITrendColor repeats
                // SeriesColor[3].
                u.AxisLabelColor = GetColor("#8C7A77");
                u.XAxixLineColor = GetColor("#D9CEC8");
                u.YAixGridLineColor = GetColor("#D9CEC8");
                u.KPIValueColor = GetColor("#9E5A5A");
                u.KPITitleColor = GetColor("#8C7A77");
                u.KPITrendColor = GetColor("#6B9E8A");

                u.InputButton_UnSelectedBorderColor = GetColor("#D0C2BA");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#C4727F");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#5A4E4C");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#7F6F6E");
                u.TitleControlTextColor = Color.FromArgb(255, 74, 51, 50);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 206, 200);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout with the #D9D9D9 axis, grid and border grays.
            SetChartStyleColor(ChartStyleId.花香幽紫, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F9F0FF");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#262626");
                u.SeriesColor = GetColors(new string[] { "#722ED1", "#EB2F96", "#1890FF", "#FAAD14", "#13C2C2", "#52C41A", "#FA541C", "#34495E", "#FF6B6B", "#1ABC9C" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                u.XAxixLineColor = GetColor("#D9D9D9");
                u.YAixGridLineColor = GetColor("#D9D9D9");
                u.KPIValueColor = GetColor("#5B2C9C");
                u.KPITitleColor = GetColor("#9254DE");
                // Same value as SeriesColor[1].
                u.KPITrendColor = GetColor("#EB2F96");

                u.InputButton_UnSelectedBorderColor = GetColor("#D3ADF7");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#722ED1");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#666666");
                u.TitleControlTextColor = Color.FromArgb(255, 38, 38, 38);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 217, 217);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. KPITrendColor repeats SeriesColor[1].
            SetChartStyleColor(ChartStyleId.国风正红, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#FFF1F0");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#262626");
                u.SeriesColor = GetColors(new string[] { "#C23531", "#E6A23C", "#1E88E5", "#61A0A8", "#D48265", "#91C7AE", "#749F83", "#6C757D", "#BDA29A", "#C0CA33" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                u.XAxixLineColor = GetColor("#D9D9D9");
                u.YAixGridLineColor = GetColor("#D9D9D9");
                // The KPI value uses the same red as SeriesColor[0] and the selected list
                // background.
                u.KPIValueColor = GetColor("#C23531");
                u.KPITitleColor = GetColor("#CF1322");
                u.KPITrendColor = GetColor("#E6A23C");

                u.InputButton_UnSelectedBorderColor = GetColor("#FFA39E");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#C23531");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#666666");
                u.TitleControlTextColor = Color.FromArgb(255, 38, 38, 38);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 217, 217);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. KPITrendColor here is not one of the ten series colors.
            SetChartStyleColor(ChartStyleId.暖阳麦穗, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#FFFBE6");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#262626");
                u.SeriesColor = GetColors(new string[] { "#D4B106", "#5D4037", "#4FC3F7", "#F59F00", "#558B2F", "#E65100", "#8D6E63", "#FF8F00", "#3E2723", "#A1887F" });
                u.AxisLabelColor = GetColor("#8C8C8C");
                u.XAxixLineColor = GetColor("#D9D9D9");
                u.YAixGridLineColor = GetColor("#D9D9D9");
                u.KPIValueColor = GetColor("#9E7C00");
                u.KPITitleColor = GetColor("#D48806");
                u.KPITrendColor = GetColor("#8B572A");

                u.InputButton_UnSelectedBorderColor = GetColor("#FFE58F");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#D4B106");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                // Selected text is dark gray instead of white over the #D4B106 selected
                // background. PageButton_SelectedTextColor inherits this through the derived
                // block.
                u.InputList_SelectedTextColor = GetColor("#434343");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#666666");
                u.TitleControlTextColor = Color.FromArgb(255, 38, 38, 38);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 217, 217);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. The grid line and panel border are both #F0C5D8 (240, 197,
            // 216).
            SetChartStyleColor(ChartStyleId.艳丽玫红, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#FFF0F6");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#4A2036");
                u.SeriesColor = GetColors(new string[] { "#E84393", "#0984E3", "#2ECC71", "#F39C12", "#6C5CE7", "#E74C3C", "#8E44AD", "#FFB300", "#1ABC9C", "#34495E" });
                u.AxisLabelColor = GetColor("#B0688A");
                u.XAxixLineColor = GetColor("#F5CCDC");
                u.YAixGridLineColor = GetColor("#F0C5D8");
                u.KPIValueColor = GetColor("#C0226B");
                // KPITitleColor equals SeriesColor[0]. The trend color on the next line is not in
                // the series list.
                u.KPITitleColor = GetColor("#E84393");
                u.KPITrendColor = GetColor("#00B894");

                u.InputButton_UnSelectedBorderColor = GetColor("#F0B8CB");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#E84393");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#6A4A5E");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#7F6271");
                u.TitleControlTextColor = Color.FromArgb(255, 74, 32, 54);
                u.ChartPanelBorderColor = Color.FromArgb(255, 240, 197, 216);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. The axis line, grid and border all resolve to #DDD5C0 (221,
            // 213, 192).
            SetChartStyleColor(ChartStyleId.温暖栗棕, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F5F0E6");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#3A3220");
                u.SeriesColor = GetColors(new string[] { "#7D6F47", "#E8590C", "#2B8A3E", "#E84393", "#F59F00", "#3B5BDB", "#D6336C", "#1098AD", "#845EF7", "#F08C00" });
                u.AxisLabelColor = GetColor("#8A7E62");
                u.XAxixLineColor = GetColor("#DDD5C0");
                u.YAixGridLineColor = GetColor("#DDD5C0");
                u.KPIValueColor = GetColor("#5A4D2A");
                // Same value as SeriesColor[0]. KPITrendColor repeats SeriesColor[2].
                u.KPITitleColor = GetColor("#7D6F47");
                u.KPITrendColor = GetColor("#2B8A3E");

                u.InputButton_UnSelectedBorderColor = GetColor("#D0C8B0");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#7D6F47");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#5A5238");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#746E62");
                u.TitleControlTextColor = Color.FromArgb(255, 58, 50, 32);
                u.ChartPanelBorderColor = Color.FromArgb(255, 221, 213, 192);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. The grid and panel border are #D9CECE (217, 206, 206), while
            // the X axis line uses a separate #E0D0D0.
            SetChartStyleColor(ChartStyleId.暮染酒红, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F5EEEE");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#3A2020");
                u.SeriesColor = GetColors(new string[] { "#7D4747", "#2B8A3E", "#F59F00", "#3B5BDB", "#D6336C", "#1098AD", "#E8590C", "#7048E8", "#F08C00", "#20C997" });
                u.AxisLabelColor = GetColor("#9E7A7A");
                u.XAxixLineColor = GetColor("#E0D0D0");
                u.YAixGridLineColor = GetColor("#D9CECE");
                u.KPIValueColor = GetColor("#5A2E2E");
                // Shares #9E7A7A with AxisLabelColor. KPITrendColor repeats SeriesColor[1].
                u.KPITitleColor = GetColor("#9E7A7A");
                u.KPITrendColor = GetColor("#2B8A3E");

                u.InputButton_UnSelectedBorderColor = GetColor("#D8C4C4");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#7D4747");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#5A3A3A");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#746262");
                u.TitleControlTextColor = Color.FromArgb(255, 58, 32, 32);
                u.ChartPanelBorderColor = Color.FromArgb(255, 217, 206, 206);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Same two-part layout. The axis line, grid and border are all #E0E0E0 (224, 224,
            // 224).
            SetChartStyleColor(ChartStyleId.工业冷灰, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#F5F5F5");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#212121");
                u.SeriesColor = GetColors(new string[] { "#546E7A", "#B0BEC5", "#EF5350", "#FF7043", "#FFEE58", "#66BB6A", "#26A69A", "#29B6F6", "#8D6E63", "#AB47BC" });
                u.AxisLabelColor = GetColor("#757575");
                u.XAxixLineColor = GetColor("#E0E0E0");
                u.YAixGridLineColor = GetColor("#E0E0E0");
                u.KPIValueColor = GetColor("#37474F");
                // Same value as SeriesColor[0]. KPITrendColor repeats SeriesColor[5].
                u.KPITitleColor = GetColor("#546E7A");
                u.KPITrendColor = GetColor("#66BB6A");

                u.InputButton_UnSelectedBorderColor = GetColor("#BDBDBD");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#546E7A");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#616161");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#626262");
                u.TitleControlTextColor = Color.FromArgb(255, 33, 33, 33);
                u.ChartPanelBorderColor = Color.FromArgb(255, 224, 224, 224);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));

            // Last palette set. The grid and panel border share #F5D0DC (245, 208, 220).
            SetChartStyleColor(ChartStyleId.珊瑚粉橘, new ChartStyleColorPalette(u =>
            {
                u.ContainerPanelBackgroundColor = GetColor("#FFF0F5");
                u.ChartPanelBackgroundColor = GetColor("#FFFFFF");
                u.DefaultTextColor = GetColor("#4A2C2A");
                u.SeriesColor = GetColors(new string[] { "#F7758E", "#FFB3C1", "#FF8A5C", "#FFD93D", "#6C5B7B", "#355C7D", "#2A9D8F", "#E76F51", "#8E6FBF", "#E9C46A" });
                u.AxisLabelColor = GetColor("#B0506E");
                // Same hex as InputButton_UnSelectedBorderColor. KPITitleColor equals
                // SeriesColor[0], and KPITrendColor repeats SeriesColor[2].
                u.XAxixLineColor = GetColor("#FFCCE0");
                u.YAixGridLineColor = GetColor("#F5D0DC");
                u.KPIValueColor = GetColor("#C94C5E");
                u.KPITitleColor = GetColor("#F7758E");
                u.KPITrendColor = GetColor("#FF8A5C");

                u.InputButton_UnSelectedBorderColor = GetColor("#FFCCE0");//输入项按钮未选中的边框色
                u.InputList_SelectedBackgroundColor = GetColor("#F7758E");//输入项列表选中的背景色
                u.InputList_UnSelectedTextColor = GetColor("#595959");//输入项未选中的文本色;
                u.InputList_SelectedTextColor = GetColor("#FFFFFF");//输入项选中的文本色;
                u.ChartControlCaptionColor = GetColor("#7F6A69");
                u.TitleControlTextColor = Color.FromArgb(255, 74, 44, 42);
                u.ChartPanelBorderColor = Color.FromArgb(255, 245, 208, 220);
                u.InputList_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedBackgroundColor = Color.Transparent;
                u.InputButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.InputButton_SelectedBackgroundColor = GetColor(u.InputList_SelectedBackgroundColor, 0.3f);
                u.InputButton_SelectedBorderColor = u.InputButton_SelectedBackgroundColor;
                u.InputButton_SelectedTextColor = u.InputList_UnSelectedTextColor;
                u.ChartPanelHotOverBorderColor = u.SeriesColor[0];
                u.PageButton_SelectedBackColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_SelectedTextColor = u.InputList_SelectedTextColor;
                u.PageButton_SelectedBorderColor = u.InputList_SelectedBackgroundColor;
                u.PageButton_UnSelectedTextColor = u.InputList_UnSelectedTextColor;
                u.PageButton_HotOverBackColor = GetColor(u.SeriesColor[0], 0.25f);
                u.PageButton_HotOverBorderColor = u.PageButton_HotOverBackColor;
                u.PageButton_HotOverTextColor = u.SeriesColor[0];
            }));
        }

        /// <summary>
        /// Parses an HTML-style color string. A six-digit "#RRGGBB" form yields full opacity (alpha
        /// 255), which every literal in this file uses.
        /// </summary>
        protected static Color GetColor(string hexColor)
        {
            // ColorTranslator.FromHtml also accepts named colors, and it throws on text it cannot
            // parse. Such a failure inside the constructor would surface when the static instance
            // is first created.
            return ColorTranslator.FromHtml(hexColor);
        }

        /// <summary>
        /// Converts each string in order, so the result has the same length and index positions as
        /// the input. An empty array gives an empty result, and a null array throws
        /// NullReferenceException at Length.
        /// </summary>
        protected static Color[] GetColors(string[] hexColor)
        {
            // Pre-sized to the input length so index i in the output matches index i in the input.
            Color[] colorArray = new Color[hexColor.Length];
            for (int i = 0; i < hexColor.Length; i++)
            {
                colorArray[i] = ColorTranslator.FromHtml(hexColor[i]);
            }
            return colorArray;
        }

        /// <summary>
        /// Returns the same RGB as color with a new alpha computed from a 0 to 1 fraction. The
        /// callers here pass 0.3 and 0.25.
        /// </summary>
        protected static Color GetColor(Color color, float alpha)
        {
            // The cast truncates toward zero rather than rounding, so 0.25 gives 63, not 64.
            int alphaInt = (int)(255 * alpha);
            // Only the upper bound is clamped, for alpha above 1. For example, 1.2 gives 306,
            // which becomes 255.
            if (alphaInt > 255)
            {
                alphaInt = 255;
            }
            // The source color's own alpha is discarded, and only its R, G and B are kept.
            Color result = Color.FromArgb(alphaInt, color.R, color.G, color.B);
            return result;
        }

        /// <summary>
        /// Appends one style whose palette stays null until SetChartStyleColor runs for the same
        /// id. Nothing here rejects a repeated id, and lookups would then find only the first.
        /// </summary>
        protected void RegistChartStyle(string styleName, ChartStyleId styleId, Bitmap styleImage)
        {
            // The stored image is a new 130×80 bitmap from ResizeImage, not the bitmap passed in.
            _chartStyleList.Add(new ChartStyleSetting(
                styleName,
                (int)styleId,
                ResizeImage(styleImage)));
        }

        /// <summary>
        /// Attaches a palette to the first registered style whose id matches. It only works after
        /// RegistChartStyle has added that id.
        /// </summary>
        protected void SetChartStyleColor(ChartStyleId styleId, ChartStyleColorPalette colorSetting)
        {
            // The enum is cast to int because settings store plain int ids.
            var result = _chartStyleList.FirstOrDefault(u => u.StyleId == (int)styleId);
            // An unregistered id is ignored with no error, so the style's palette would simply
            // stay null.
            if (result == null)
            {
                return;
            }
            // Calling this twice for one id replaces the earlier palette. No merging takes place.
            result.SetColorPalette(colorSetting);
        }

        /// <summary>
        /// Scales a bitmap to a fixed size, 130×80 by default. The aspect ratio is not kept: a
        /// 260×100 source is halved in width but shrunk to 0.8 in height.
        /// </summary>
        private Bitmap ResizeImage(Bitmap originalImage, int width = 130, int height = 80)
        {
            // A new bitmap owned by the caller. The source bitmap is neither modified nor disposed
            // here.
            Bitmap resizedImage = new Bitmap(width, height);

            // The using block disposes the Graphics once drawing ends. The returned bitmap stays
            // alive and is kept by the ChartStyleSetting.
            using (Graphics g = Graphics.FromImage(resizedImage))
            {
                // Bicubic interpolation with high-quality pixel offset and compositing, for a
                // smoother downscale than the default modes.
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;
                // Draws the whole source stretched into the full target rectangle, starting at the
                // top-left corner.
                g.DrawImage(originalImage, 0, 0, width, height);
            }

            return resizedImage;
        }

        /// <summary>
        /// Ids for the built-in styles. Their int values become StyleId and are the numbers callers
        /// pass to the public getters.
        /// </summary>
        protected enum ChartStyleId
        {
            /// <summary>
            /// Value 0 is also the first style registered, so it is the default that
            /// GetNotNullChartStyleSetting falls back to.
            /// </summary>
            冰清亮蓝 = 0,
            墨染雅青 = 1,
            春苔翠绿 = 2,
            深空秘蓝 = 3,
            清新浅绿 = 4,
            落日余晖 = 5,
            莫兰灰粉 = 6,
            花香幽紫 = 7,
            国风正红 = 8,
            暖阳麦穗 = 9,
            艳丽玫红 = 10,
            温暖栗棕 = 11,
            暮染酒红 = 12,
            工业冷灰 = 13,
            珊瑚粉橘 = 14,
            科技暗夜 = 15,
        }

        #endregion

        #region 定义

        /// <summary>
        /// One catalogue entry. Its name, id and preview image are fixed at construction, and its
        /// palette is attached afterwards.
        /// </summary>
        public class ChartStyleSetting
        {
            /// <summary>
            /// Stores the given image reference as is. RegistChartStyle passes in an already
            /// resized copy.
            /// </summary>
            public ChartStyleSetting(string name, int id, Bitmap image)
            {
                StyleName = name;
                StyleId = id;
                StyleImage = image;
            }

            public string StyleName { get; private set; }
            public int StyleId { get; private set; }
            public Bitmap StyleImage { get; private set; }
            /// <summary>
            /// Null from construction until SetChartStyleColor assigns it. Code that reads palette
            /// fields should not assume it is set for a style that never received one.
            /// </summary>
            public ChartStyleColorPalette ColorPalette { get; private set; }

            /// <summary>
            /// Internal, so code outside this assembly cannot swap a style's palette. It can still
            /// change the palette's public fields.
            /// </summary>
            internal void SetColorPalette(ChartStyleColorPalette colorSetting)
            {
                ColorPalette = colorSetting;
            }
        }

        /// <summary>
        /// A bag of public, mutable color fields. Every Color left unassigned stays at the default,
        /// empty Color, and SeriesColor stays null.
        /// </summary>
        public class ChartStyleColorPalette
        {
            /// <summary>
            /// Leaves every field at its default, except DataLabelColor, which its field
            /// initializer sets to a single white entry.
            /// </summary>
            public ChartStyleColorPalette()
            {

            }
            /// <summary>
            /// Field initializers such as DataLabelColor run before this body. The callback
            /// therefore sees them set and may overwrite them; no palette in this file does.
            /// </summary>
            public ChartStyleColorPalette(Action<ChartStyleColorPalette> initCallback)
            {
                // A null callback behaves like the parameterless constructor.
                if (initCallback != null)
                {
                    initCallback(this);
                }
            }

            /// <summary>
            /// 容器面板背景色
            /// </summary>
            public Color ContainerPanelBackgroundColor;
            /// <summary>
            /// 图表面板背景色
            /// </summary>
            public Color ChartPanelBackgroundColor;
            /// <summary>
            /// 默认的文本色
            /// </summary>
            public Color DefaultTextColor;
            /// <summary>
            /// 图表描述色
            /// </summary>
            public Color ChartControlCaptionColor;
            /// <summary>
            /// 数据系列色
            /// </summary>
            public Color[] SeriesColor;
            /// <summary>
            /// 坐标刻度文本色
            /// </summary>
            public Color AxisLabelColor;
            /// <summary>
            /// X轴线条色
            /// </summary>
            public Color XAxixLineColor;
            /// <summary>
            /// Y轴网格色
            /// </summary>
            public Color YAixGridLineColor;
            /// <summary>
            /// KPI值的色
            /// </summary>
            public Color KPIValueColor;
            /// <summary>
            /// KPI标题色
            /// </summary>
            public Color KPITitleColor;
            /// <summary>
            /// 指标值的上升或下降色
            /// </summary>
            public Color KPITrendColor;
            /// <summary>
            /// 输入项按钮未选中的边框色
            /// </summary>
            public Color InputButton_UnSelectedBorderColor;
            /// <summary>
            /// 输入项按钮未选中的文本色
            /// </summary>
            public Color InputButton_UnSelectedTextColor;
            /// <summary>
            /// 输入项按钮未选中的背景色
            /// </summary>
            public Color InputButton_UnSelectedBackgroundColor;
            /// <summary>
            /// 输入项按钮选中的边框色
            /// </summary>
            public Color InputButton_SelectedBorderColor;
            /// <summary>
            /// 输入项按钮选中的文本色;
            /// </summary>
            public Color InputButton_SelectedTextColor;
            /// <summary>
            /// 输入项按钮选中的背景色;
            /// </summary>
            public Color InputButton_SelectedBackgroundColor;
            /// <summary>
            /// 输入项列表选中的背景色
            /// </summary>
            public Color InputList_SelectedBackgroundColor;
            /// <summary>
            /// 输入项列表选中的文本色
            /// </summary>
            public Color InputList_SelectedTextColor;
            /// <summary>
            /// 输入项列表未选中的背景色
            /// </summary>
            public Color InputList_UnSelectedBackgroundColor;
            /// <summary>
            /// 输入项未选中的文本色
            /// </summary>
            public Color InputList_UnSelectedTextColor;
            /// <summary>
            /// 图表面板的边框色
            /// </summary>
            public Color ChartPanelBorderColor;
            /// <summary>
            /// 图表面板热点悬停时的边框色
            /// </summary>
            public Color ChartPanelHotOverBorderColor;
            /// <summary>
            /// 标题控件文本色
            /// </summary>
            public Color TitleControlTextColor;
            /// <summary>
            /// 页面按钮选中时背景色
            /// </summary>
            public Color PageButton_SelectedBackColor;
            /// <summary>
            /// 页面按钮选中时文本色
            /// </summary>
            public Color PageButton_SelectedTextColor;
            /// <summary>
            /// 页面按钮选中时边框色
            /// </summary>
            public Color PageButton_SelectedBorderColor;
            /// <summary>
            /// 页面按钮非选中时文本色
            /// </summary>
            public Color PageButton_UnSelectedTextColor;
            /// <summary>
            /// 页面按钮热点悬停时的背景色
            /// </summary>
            public Color PageButton_HotOverBackColor;
            /// <summary>
            /// 页面按钮热点悬停时的边框色
            /// </summary>
            public Color PageButton_HotOverBorderColor;
            /// <summary>
            /// 页面按钮热点悬停时的文本色
            /// </summary>
            public Color PageButton_HotOverTextColor;
            /// <summary>
            /// 表格单元格右侧的数据标签的颜色
            /// </summary>
            public Color[] DataLabelColor = new Color[] { Color.White };
        }
        #endregion

    }
}
