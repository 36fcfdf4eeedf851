using System.Threading.Tasks;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    // Stand-in: the sync server that projects and tables are pulled from is not rebuilt here. Its
    // store is the projects' local data folder (Project.DataFolder), so a pull reads the local
    // copy of the project or table again.
    /// <summary>
    /// Pulls the server's copy of a project or table into the local one.
    /// </summary>
    public static class Syncer
    {
        public static Task Pull(Project project)
        {
            project.LoadAndReturn(true);
            return Task.CompletedTask;
        }

        public static Task Pull(Table table, object options)
        {
            table.LoadAndReturn(true);
            return Task.CompletedTask;
        }
    }
}
