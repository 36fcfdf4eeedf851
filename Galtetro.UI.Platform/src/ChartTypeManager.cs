/*
 * Registers the chart types offered at design time and maps each type id to a new chart card. A
 * single static instance fills its list in the constructor, in two groups, and the static methods
 * read that list: GetAllChartType for the picker, GetChartTypeSetting for one entry by id.
 * CreateChartElement switches from ChartCardType to a card class and throws
 * InvalidOperationException for an id it has no case for; ChartTypeSetting.CreateChartElement goes
 * through it. ChartRenderSetting_ButtonGroup holds button size, colour palette and items for a
 * button-group card in the design view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表类型设置管理器，用于提供设计时的图表类型
    /// </summary>
    public class ChartTypeManager
    {
        /// <summary>
        /// Built during static initialization, so the list is already filled when any static method
        /// first reads it.
        /// </summary>
        protected static ChartTypeManager g_instance = new ChartTypeManager();

        private List<ChartTypeSetting> _chartTypeList;

        /// <summary>
        /// The order of the RegistChartType calls is the order of tiles within each group: 10
        /// entries under 图表, then 3 under 其它. No entry is registered for WenBenKuang, so
        /// GetChartTypeSetting returns null for it, while CreateChartElement can still build one.
        /// </summary>
        protected ChartTypeManager()
        {
            _chartTypeList = new List<ChartTypeSetting>();

            string groupName = "图表";

            RegistChartType(groupName, "柱形图", Resources.chartType_ZhuXingTu, ChartCardType.ZhuXingTu);
            RegistChartType(groupName, "堆积柱形图", Resources.chartType_DuiJiZhuXingTu, ChartCardType.DuiJiZhuXingTu);
            RegistChartType(groupName, "折线图", Resources.chartType_ZheXianTu, ChartCardType.ZheXianTu);
            RegistChartType(groupName, "平滑折线图", Resources.chartType_PingHuaZheXianTu, ChartCardType.PingHuaZheXianTu);
            RegistChartType(groupName, "条形图", Resources.chartType_TiaoXingTu, ChartCardType.TiaoXingTu);
            RegistChartType(groupName, "堆积条形图", Resources.chartType_DuiJiTiaoXingTu, ChartCardType.DuiJiTiaoXingTu);
            RegistChartType(groupName, "组合图", Resources.chartType_ZuHeTu, ChartCardType.ZuHeTu);
            RegistChartType(groupName, "饼图", Resources.chartType_BingTu, ChartCardType.BingTu);
            RegistChartType(groupName, "圆环图", Resources.chartType_HuanXingTu, ChartCardType.YuanHuanTu);
            RegistChartType(groupName, "进度环", Resources.chartType_JinDuHuan, ChartCardType.JinDuHuan);
            

            groupName = "其它";
            RegistChartType(groupName, "列表框", Resources.chartType_LieBiaoKuang, ChartCardType.LieBiaoKuang);
            RegistChartType(groupName, "选项钮", Resources.chartType_AnNiuZu, ChartCardType.AnNiuZu);
            RegistChartType(groupName, "指标卡", Resources.chartType_ZhiBiaoKa, ChartCardType.ZhiBiaoKa);

        }

        protected void RegistChartType(string groupName, string typeName, Bitmap typeImage, ChartCardType typeId)
        {
            // Appends without checking for duplicates; a repeated id would be listed twice, and
            // GetChartTypeSetting would return the first match.
            _chartTypeList.Add(new ChartTypeSetting(groupName, typeName, typeImage, typeId));
        }

        /// <summary>
        /// 调整图片大小
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        Bitmap ResizeImage(Bitmap originalImage, int width = 130, int height = 80)
        {
            // The whole source is stretched into width by height (130 by 80 by default), so its
            // aspect ratio is not kept; the caller receives the new bitmap.
            Bitmap resizedImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(resizedImage))
            {
                // 设置插值模式为高质量
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // 设置像素偏移模式为高质量
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // 设置合成质量为高质量
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                // 绘制原始图像到新的位图上，进行大小缩小
                graphics.DrawImage(originalImage, 0, 0, width, height);
            }
            return resizedImage;
        }

        public static IEnumerable<ChartTypeSetting> GetAllChartType()
        {
            // Hands out the instance's own list in registration order rather than a copy.
            return g_instance._chartTypeList;
        }

        public static ChartTypeSetting GetChartTypeSetting(ChartCardType typeId)
        {
            // A linear search that returns null for an id that was not registered.
            return g_instance._chartTypeList.FirstOrDefault(u => u.ChartTypeId == typeId);
        }

        /// <summary>
        /// 创建看板项
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static ChartCard CreateChartElement(ChartCardType typeId)
        {
            // Each call returns a new card; for example, ZhuXingTu yields a fresh
            // ChartCard_ZhuXingTu every time.
            switch (typeId)
            {
                case ChartCardType.ZheXianTu:
                    return new ChartCard_ZheXianTu();

                case ChartCardType.PingHuaZheXianTu:
                    return new ChartCard_PingHuaZheXianTu();

                case ChartCardType.ZhuXingTu:
                    return new ChartCard_ZhuXingTu();

                case ChartCardType.DuiJiZhuXingTu:
                    return new ChartCard_DuiJiZhuXingTu();

                case ChartCardType.TiaoXingTu:
                    return new ChartCard_TiaoXingTu();

                case ChartCardType.DuiJiTiaoXingTu:
                    return new ChartCard_DuiJiTiaoXingTu();

                case ChartCardType.BingTu:
                    return new ChartCard_BingTu();

                case ChartCardType.YuanHuanTu:
                    return new ChartCard_YuanHuanTu();

                case ChartCardType.LieBiaoKuang:
                    return new ChartCard_LieBiaoKuang();

                case ChartCardType.AnNiuZu:
                    return new ChartCard_AnNiuZu();

                case ChartCardType.WenBenKuang:
                    return new ChartCard_WenBenKuang();
                case ChartCardType.ZhiBiaoKa:
                    return new ChartCard_ZhiBiaoKa();
                case ChartCardType.JinDuHuan:
                    return new ChartCard_JinDuHuan();
                case ChartCardType.ZuHeTu:
                    return new ChartCard_ZuHeTu();
            }
            // Reached for any id without a case above; the message carries the enum name.
            throw new System.InvalidOperationException("不支持图表类型: " + typeId.ToString());

        }

    }

    /// <summary>
    /// 图表类型设置
    /// </summary>
    public class ChartTypeSetting
    {
        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupName { get; private set; }

        /// <summary>
        /// 图表类型名称
        /// </summary>
        public string ChartTypeName { get; private set; }

        /// <summary>
        /// 图表类型图片
        /// </summary>
        public Bitmap ChartTypeImage { get; private set; }

        /// <summary>
        /// 图表类型标识
        /// </summary>
        public ChartCardType ChartTypeId { get; private set; }

        public ChartTypeSetting(string groupName, string typeName, Bitmap typeImage, ChartCardType typeId)
        {
            this.GroupName = groupName;
            this.ChartTypeName = typeName;
            this.ChartTypeImage = typeImage;
            this.ChartTypeId = typeId;
        }

        /// <summary>
        /// Delegates to the static factory, so an id without a case throws the same
        /// InvalidOperationException.
        /// </summary>
        public ChartCard CreateChartElement()
        {
            return ChartTypeManager.CreateChartElement(this.ChartTypeId);
        }
    }
}

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表项在设计视图时，内部放置按钮项的设置数据
    /// </summary>
    public class ChartRenderSetting_ButtonGroup
    {
        /// <summary>
        /// 按钮列表
        /// </summary>
        public List<ButtonSettingData> ButtonList;
        /// <summary>
        /// 按钮宽度（像素）
        /// </summary>
        public int ButtonWidth = 100;
        /// <summary>
        /// 按钮高度（像素）
        /// </summary>
        public int ButtonHeight = 30;
        /// <summary>
        /// 数据提取的颜色配置
        /// </summary>
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;
        /// <summary>
        /// 查找选中的按钮项
        /// </summary>
        public ButtonKeyData WantToSelectButton = null;

        /// <summary>
        /// The palette comes from the default chart style when the object is built; ButtonList
        /// stays null and WantToSelectButton stays null until a caller sets them.
        /// </summary>
        public ChartRenderSetting_ButtonGroup()
        {
            //默认的颜色
            this.ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
        
        /// <summary>
        /// Holds only fields with no constructor, so every field starts null until a caller fills
        /// it in.
        /// </summary>
        public class ButtonSettingData
        {
            /// <summary>
            /// 显示的名称
            /// </summary>
            public string DisplayName;
            /// <summary>
            /// LinkId的值
            /// </summary>
            public Operand Value;
            /// <summary>
            /// 来自SortOrder的对应的值
            /// </summary>
            public object SortOrderValue;
        }

    }
}
