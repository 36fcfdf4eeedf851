using System.Threading.Tasks;
using Galtetro.DTO;

namespace Galtetro.UI.Platform
{
    // Stand-in: the web API server is not rebuilt here. Every request reports that the server
    // cannot be reached, as a failed request would.
    /// <summary>
    /// Requests to the web API server.
    /// </summary>
    public static class WebApiClient
    {
        public static Task<ProjectRecord> GetProjectDto(Id64 projectId)
        {
            throw Syncer.Offline();
        }
    }
}
