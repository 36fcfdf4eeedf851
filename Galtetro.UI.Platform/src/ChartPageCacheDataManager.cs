/*
 * Keeps one ChartPageCacheData per page id in a static dictionary shared across the process.
 * Saving again under the same id replaces the earlier entry, and reading an id that was never
 * saved returns null instead of throwing.
 */
using System.Collections.Generic;

namespace Galtetro.UI.Platform
{
    public class ChartPageCacheDataManager
    {
        protected static Dictionary<long, Galtetro.Model.Chart.ChartPageCacheData> _pageCacheDataDic = new Dictionary<long, Galtetro.Model.Chart.ChartPageCacheData>();

        public static void SaveCacheData(long pageId, Galtetro.Model.Chart.ChartPageCacheData cacheData)
        {
            _pageCacheDataDic[pageId] = cacheData;
        }

        public static Galtetro.Model.Chart.ChartPageCacheData GetCacheData(long pageId)
        {
            if (_pageCacheDataDic.TryGetValue(pageId, out var cacheData))
            {
                return cacheData;
            }
            return null;
        }
    }
}
