using System;
using System.IO;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;

namespace Galtetro.Tests
{
    /// <summary>
    /// The start the tests of the main window share: a Data folder of their own, deleted after each
    /// test, and (unless a test starts the window itself) the main window with the sample project.
    /// </summary>
    public abstract class SampleWindowTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly MainForm _main;
        protected readonly Project _project;

        protected SampleWindowTests(bool openSample = true)
        {
            Project.DataFolder = _folder;
            if (!openSample) return;
            _main = Program.MainForm = new MainForm();
            _project = _main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The table open in the table editor.
        /// </summary>
        protected Table Table
        {
            get { return _main.TableEditor.Table; }
        }

        /// <summary>
        /// Opens the project's table of that name from the project tree.
        /// </summary>
        protected TableEditor Open(string name)
        {
            _main.ProjectHierarchy.FindAndSelectNode(_project.GetAllTableNodes().First(n => n.Name == name));
            _main.OpenTable();
            return _main.TableEditor;
        }
    }
}
