using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Galtetro.DTO;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    // Stand-in: the web API server is not rebuilt here. It answers from the projects' local data
    // folder (Project.DataFolder); a project that is not there is reported as a deleted one, a
    // WebException under the failed request.
    /// <summary>
    /// Requests to the web API server.
    /// </summary>
    public static class WebApiClient
    {
        public static Task<ProjectRecord> GetProjectDto(Id64 projectId)
        {
            var project = new Project { Id = projectId };
            var record = project.LocalExists ? new ProjectDAL(project.FileName).GetProject() : null;
            if (record == null)
                throw new HttpRequestException("项目不存在", new WebException("项目不存在：" + projectId));
            return Task.FromResult(record);
        }
    }
}
