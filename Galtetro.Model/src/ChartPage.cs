using System;
using System.Collections.Generic;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A page of a chart dashboard: its tab name, its title line and its cards.
    /// </summary>
    public class ChartPage
    {
        internal ChartDirtyMask _dirty;

        public Id64 Id { get; set; } = IdGenerator.Next();

        public string PageGuid { get; set; } = Guid.NewGuid().ToString();

        public string PageName { get; set; }

        public string PageTitle { get; set; }

        public bool ShowTitle { get; set; } = true;

        public float TitleFontSize { get; set; } = 20f;

        public TextHorizontalAlignment TitleHAlignment { get; set; } = TextHorizontalAlignment.Center;

        /// <summary>
        /// The cards in drawing order, the last on top.
        /// </summary>
        public List<ChartCard> CardList { get; } = new List<ChartCard>();

        public void FlagSettingDirty()
        {
            _dirty.IsSettingDirty = true;
        }

        public void FlagCardOrderDirty()
        {
            _dirty.IsPageOrderDirty = true;
        }
    }
}
