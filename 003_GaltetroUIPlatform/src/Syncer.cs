using System;
using System.Net.Http;
using System.Threading.Tasks;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    // Stand-in: the sync server that projects and tables are pulled from is not rebuilt here.
    // Every pull reports that the server cannot be reached, as a failed request would.
    /// <summary>
    /// Pulls the server's copy of a project or table into the local one.
    /// </summary>
    public static class Syncer
    {
        public static Task Pull(Project project)
        {
            throw Offline();
        }

        public static Task Pull(Table table, object options)
        {
            throw Offline();
        }

        internal static HttpRequestException Offline()
        {
            return new HttpRequestException("离线", new InvalidOperationException("无法连接服务器：当前为离线版本，不能从云端获取数据。"));
        }
    }
}
