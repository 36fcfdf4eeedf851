using System;
using System.IO;
using System.Threading.Tasks;

namespace Galtetro.Model
{
    /// <summary>
    /// The files a project's cells hold as attachments, kept by id in the project's folder
    /// (files/). There is no file server here: a file that is not in the folder stays missing,
    /// and copying it then fails with FileNotFoundException.
    /// </summary>
    public class FileCacheManager
    {
        private readonly Project _project;

        public FileCacheManager(Project project)
        {
            _project = project;
        }

        private string GetPath(Guid fileId)
        {
            return Path.Combine(_project.Folder, "files", fileId.ToString("N"));
        }

        /// <summary>
        /// Copies a file into the cache under a new id and returns the id.
        /// </summary>
        public Guid Add(string sourceFile)
        {
            var id = Guid.NewGuid();
            Directory.CreateDirectory(Path.GetDirectoryName(GetPath(id)));
            File.Copy(sourceFile, GetPath(id));
            return id;
        }

        /// <summary>
        /// Makes sure the file is in the cache. With no server to fetch from, a file is there
        /// when it was added on this machine; nothing else can be done.
        /// </summary>
        public Task DownloadIfNotExist(Guid fileId)
        {
            return Task.FromResult(File.Exists(GetPath(fileId)));
        }

        public void DuplicateTo(Guid fileId, string destination)
        {
            File.Copy(GetPath(fileId), destination, true);
        }

        /// <summary>
        /// Copies the file to a folder of its own under the temporary folder, under the name, and
        /// returns the copy's path.
        /// </summary>
        public string DuplicateToTemp(Guid fileId, string name)
        {
            var folder = Path.Combine(Path.GetTempPath(), "galtetro", fileId.ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Path.GetFileName(name));
            DuplicateTo(fileId, path);
            return path;
        }
    }
}
