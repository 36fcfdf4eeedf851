using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A chart dashboard of a project's tree: its pages, each holding chart cards laid out on a
    /// grid. It lives in a file of its own in its project's folder (ChartDAL), its settings kept as
    /// one JSON text; LoadAndReturn reads it, Save writes it when something is flagged dirty.
    /// </summary>
    public class Chart
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Converters = { new Id64JsonConverter() }
        };

        private ChartDirtyMask _dirty;

        /// <summary>
        /// Whether the file has been read; clear it to read the file again on the next LoadAndReturn.
        /// </summary>
        [JsonIgnore]
        public bool _isLoaded;

        public Chart(TreeChartNode treeNode)
        {
            TreeNode = treeNode;
        }

        [JsonIgnore]
        public TreeChartNode TreeNode { get; }

        public List<ChartPage> PageList { get; } = new List<ChartPage>();

        /// <summary>
        /// Whether the strip of page tabs is shown.
        /// </summary>
        public bool ShowChartPage { get; set; } = true;

        /// <summary>
        /// Id of the colour style (ChartStyleManager) of the whole dashboard.
        /// </summary>
        public int ChartStyleId { get; set; }

        private string _lastShowingChartPageGuid;

        /// <summary>
        /// The page shown when the dashboard was left, shown again when it opens; a change is
        /// saved with the dashboard.
        /// </summary>
        public string LastShowingChartPageGuid
        {
            get { return _lastShowingChartPageGuid; }
            set
            {
                if (value != _lastShowingChartPageGuid)
                    FlagSettingDirty();
                _lastShowingChartPageGuid = value;
            }
        }

        /// <summary>
        /// Whether the last load found the file unreadable.
        /// </summary>
        [JsonIgnore]
        public bool IsCorrupted { get; private set; }

        [JsonIgnore]
        public string FileName
        {
            get { return Path.Combine(TreeNode.Project.Folder, TreeNode.Id + ".chart.db"); }
        }

        /// <summary>
        /// Whether the chart or any of its pages or cards has changes not yet saved.
        /// </summary>
        [JsonIgnore]
        public bool IsDirty
        {
            get { return _dirty.AnySet() || PageList.Any(p => p._dirty.AnySet() || p.CardList.Any(c => c._dirty.AnySet())); }
        }

        /// <summary>
        /// Reads the chart from its file, once until _isLoaded is cleared. A missing file gives an
        /// empty chart; an unreadable one sets IsCorrupted.
        /// </summary>
        public Chart LoadAndReturn()
        {
            if (_isLoaded)
                return this;
            IsCorrupted = false;
            PageList.Clear();
            try
            {
                if (File.Exists(FileName))
                {
                    var dto = new ChartDAL(FileName).GetChart();
                    if (dto != null)
                        JsonConvert.PopulateObject(dto.Setting, this, JsonSettings);
                }
            }
            catch (Exception ex) when (ex is System.Data.Common.DbException || ex is JsonException)
            {
                IsCorrupted = true;
                PageList.Clear();
            }
            ClearDirty();
            _isLoaded = true;
            return this;
        }

        /// <summary>
        /// Writes the chart to its file when it has changes.
        /// </summary>
        public void Save()
        {
            if (!IsDirty)
                return;
            Directory.CreateDirectory(TreeNode.Project.Folder);
            var dto = new DTO.Chart { Id = TreeNode.Id, Setting = JsonConvert.SerializeObject(this, JsonSettings) };
            new ChartDAL(FileName).SaveChart(dto);
            ClearDirty();
        }

        private void ClearDirty()
        {
            _dirty = new ChartDirtyMask();
            foreach (var page in PageList)
            {
                page._dirty = new ChartDirtyMask();
                foreach (var card in page.CardList)
                    card._dirty = new ChartDirtyMask();
            }
        }

        public void FlagSettingDirty()
        {
            _dirty.IsSettingDirty = true;
        }

        public void FlagPageOrderDirty()
        {
            _dirty.IsPageOrderDirty = true;
        }

        public void AddPage(ChartPage page)
        {
            PageList.Add(page);
            page.FlagSettingDirty();
            FlagPageOrderDirty();
        }

        public void RemovePage(ChartPage page)
        {
            PageList.Remove(page);
            FlagPageOrderDirty();
        }

        /// <summary>
        /// Puts a new card (or a copy of one) on the page under an id of its own.
        /// </summary>
        public void AddChartCard(ChartPage page, ChartCard card)
        {
            card.Id = IdGenerator.Next();
            page.CardList.Add(card);
            card.FlagSettingDirty();
            page.FlagCardOrderDirty();
        }

        public void RemoveChartCard(ChartPage page, ChartCard card)
        {
            page.CardList.Remove(card);
            page.FlagCardOrderDirty();
        }

        /// <summary>
        /// View state of a card's panel kept while the dashboard's pages are switched.
        /// </summary>
        public class ChartCardPanelCacheData
        {
            public long ChartId;
            public object UserData;
        }

        /// <summary>
        /// View state of a page (scroll position and its cards' panels) kept while the pages are
        /// switched.
        /// </summary>
        public class ChartPageCacheData
        {
            public Point ScrollPosition;
            public List<ChartCardPanelCacheData> ChartPanelCacheDataList;
        }
    }
}
