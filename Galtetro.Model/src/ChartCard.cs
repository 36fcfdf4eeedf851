using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// One chart on a dashboard page; each chart type has its own subclass with its settings.
    /// </summary>
    public abstract class ChartCard
    {
        /// <summary>
        /// The card class of each chart type.
        /// </summary>
        private static readonly Dictionary<ChartCardType, Type> CardTypes = new Dictionary<ChartCardType, Type>
        {
            { ChartCardType.ZheXianTu, typeof(ChartCard_ZheXianTu) },
            { ChartCardType.PingHuaZheXianTu, typeof(ChartCard_PingHuaZheXianTu) },
            { ChartCardType.ZhuXingTu, typeof(ChartCard_ZhuXingTu) },
            { ChartCardType.DuiJiZhuXingTu, typeof(ChartCard_DuiJiZhuXingTu) },
            { ChartCardType.TiaoXingTu, typeof(ChartCard_TiaoXingTu) },
            { ChartCardType.DuiJiTiaoXingTu, typeof(ChartCard_DuiJiTiaoXingTu) },
            { ChartCardType.BingTu, typeof(ChartCard_BingTu) },
            { ChartCardType.YuanHuanTu, typeof(ChartCard_YuanHuanTu) },
            { ChartCardType.LieBiaoKuang, typeof(ChartCard_LieBiaoKuang) },
            { ChartCardType.AnNiuZu, typeof(ChartCard_AnNiuZu) },
            { ChartCardType.WenBenKuang, typeof(ChartCard_WenBenKuang) },
            { ChartCardType.ZhiBiaoKa, typeof(ChartCard_ZhiBiaoKa) },
            { ChartCardType.JinDuHuan, typeof(ChartCard_JinDuHuan) },
            { ChartCardType.ZuHeTu, typeof(ChartCard_ZuHeTu) }
        };

        internal ChartDirtyMask _dirty;

        /// <summary>
        /// Given by the chart when the card is put on a page.
        /// </summary>
        public Id64 Id { get; set; }

        /// <summary>
        /// Names the card in the links between cards (a list or button group feeding another
        /// card's formula).
        /// </summary>
        public string ChartGuid { get; set; } = GenerateNewChartGuid();

        [JsonIgnore]
        public ChartCardType ChartCardType
        {
            get { return CardTypes.First(kv => kv.Value == GetType()).Key; }
        }

        /// <summary>
        /// Place in the page's drawing order.
        /// </summary>
        public int ZOrder { get; set; }

        public static string GenerateNewChartGuid()
        {
            return Guid.NewGuid().ToString();
        }

        public void FlagSettingDirty()
        {
            _dirty.IsSettingDirty = true;
        }

        /// <summary>
        /// The name other cards' formulas use for this card's selected value; null for a card
        /// that has none.
        /// </summary>
        public virtual string GetChartName()
        {
            return null;
        }

        /// <summary>
        /// Adds the card's formulas that are set (its data source and texts) to the list.
        /// </summary>
        public void GetAllFormulas(List<string> formulas)
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.PropertyType == typeof(string) && property.Name.EndsWith("Formula"))
                {
                    var formula = (string)property.GetValue(this);
                    if (!string.IsNullOrEmpty(formula))
                        formulas.Add(formula);
                }
            }
        }

        public ChartCard Clone()
        {
            return (ChartCard)MemberwiseClone();
        }

        /// <summary>
        /// Copies the card's settings to another card; settings the other card's type lacks are
        /// left out.
        /// </summary>
        public void CopyDataTo(ChartCard target)
        {
            foreach (var property in GetType().GetProperties().Where(p => p.CanWrite))
            {
                var targetProperty = target.GetType().GetProperty(property.Name);
                if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType == property.PropertyType)
                    targetProperty.SetValue(target, property.GetValue(this));
            }
        }

        /// <summary>
        /// A card of the other type with this card's settings as far as that type has them.
        /// </summary>
        public ChartCard ConvertToOtherChartType(ChartCardType type)
        {
            var converted = (ChartCard)Activator.CreateInstance(CardTypes[type]);
            CopyDataTo(converted);
            return converted;
        }

        /// <summary>
        /// Font the caption of every chart is drawn with.
        /// </summary>
        public static Font ChartTitleFont = new Font("微软雅黑", 9);

        /// <summary>
        /// Id of the colour style (ChartStyleManager) the chart is drawn with.
        /// </summary>
        public int ChartStyleId { get; set; }

        public string ChartTitle { get; set; }
        public ChartTextHorizontalAlignment ChartTitleAlignment { get; set; }
        public Color PanelBackColor { get; set; } = Color.White;

        /// <summary>
        /// Place and size on the page's layout grid, in grid cells.
        /// </summary>
        public int LocationX { get; set; }
        public int LocationY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// View state the chart's panel left behind (selection, scroll), handed back when the
        /// panel is drawn again.
        /// </summary>
        [JsonIgnore]
        public object RenderPanelInitCacheData { get; set; }
    }
}
