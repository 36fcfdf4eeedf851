using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A project: its members with their roles, its creator and its tree of directories, tables
    /// and chart dashboards. A project lives in a folder named after its id under DataFolder:
    /// project.db (ProjectDAL) holds the project, its members and its tree; each table and each
    /// dashboard has a file of its own beside it (see Table, Chart).
    /// </summary>
    public partial class Project
    {
        /// <summary>
        /// The folder the projects live in: Data next to the program.
        /// </summary>
        public static string DataFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// The project open in the main window.
        /// </summary>
        public static Project Current { get; set; }

        public Project()
        {
            Root = new TreeDirectoryNode(this, Id64.Empty);
            FileCacheManager = new FileCacheManager(this);
        }

        /// <summary>
        /// The project's attachment files.
        /// </summary>
        public FileCacheManager FileCacheManager { get; }

        public Id64 Id { get; set; }

        public string Name { get; set; }

        public User Creator { get; set; }

        /// <summary>
        /// The members and their roles.
        /// </summary>
        public Dictionary<User, UserRole> Users { get; } = new Dictionary<User, UserRole>();

        /// <summary>
        /// The tree's invisible root; its children are the top-level nodes.
        /// </summary>
        public TreeDirectoryNode Root { get; }

        public string Folder
        {
            get { return Path.Combine(DataFolder, Id.ToString()); }
        }

        public string FileName
        {
            get { return Path.Combine(Folder, "project.db"); }
        }

        public bool LocalExists
        {
            get { return File.Exists(FileName); }
        }

        /// <summary>
        /// Whether the last load found the project's file unreadable or without the project.
        /// </summary>
        public bool IsCorrupted { get; private set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// A new, empty project made by the current user, who is its owner.
        /// </summary>
        public static Project Create(string name)
        {
            var project = new Project { Id = IdGenerator.Next(), Name = name, Creator = User.Current };
            project.Users[User.Current] = UserRole.ProjectOwner;
            return project;
        }

        /// <summary>
        /// Reads the project with the id from DataFolder (its tables are read when first used).
        /// </summary>
        public static Project Open(Id64 id)
        {
            return new Project { Id = id }.LoadAndReturn();
        }

        public IEnumerable<TreeTableNode> GetAllTableNodes()
        {
            return Root.GetDescendants().OfType<TreeTableNode>();
        }

        public TreeNodeBase GetNodeById(Id64 id)
        {
            return Root.GetDescendants().FirstOrDefault(n => n.Id == id);
        }

        /// <summary>
        /// The table with the id, loaded; null when the project has none.
        /// </summary>
        public Table GetTableById(Id64 id)
        {
            return GetAllTableNodes().FirstOrDefault(n => n.Id == id)?.Table.LoadAndReturn();
        }

        /// <summary>
        /// Reads the project, its members and its tree from its file, once (again with reload).
        /// A missing file leaves the project unloaded; an unreadable one sets IsCorrupted.
        /// </summary>
        public Project LoadAndReturn(bool reload = false)
        {
            if (IsLoaded && !reload)
                return this;
            IsCorrupted = false;
            if (!LocalExists)
                return this;
            try
            {
                var dal = new ProjectDAL(FileName);
                var record = dal.GetProject();
                if (record == null)
                {
                    IsCorrupted = true;
                    return this;
                }
                Name = record.Name;
                Creator = record.CreatorId == User.Current.Id ? User.Current : new User { Id = record.CreatorId, Name = record.CreatorName, UserName = record.CreatorName };
                Users.Clear();
                foreach (var u in dal.GetUsers())
                {
                    var user = u.Id == User.Current.Id ? User.Current : new User { Id = u.Id, UserName = u.UserName, Name = u.Name };
                    Users[user] = (UserRole)u.Role;
                }
                Root.Children.Clear();
                var nodes = new Dictionary<Id64, TreeDirectoryNode> { { Id64.Empty, Root } };
                var records = dal.GetTreeNodes();
                // Parents are placed before their children, whatever order the ids have.
                while (records.Count > 0)
                {
                    var ready = records.Where(n => nodes.ContainsKey(n.ParentId)).OrderBy(n => n.Idx).ToList();
                    if (ready.Count == 0)
                        throw new InvalidOperationException("tree nodes without parents");
                    foreach (var n in ready)
                    {
                        TreeNodeBase node;
                        if (n.Kind == "Directory")
                            node = nodes[n.Id] = new TreeDirectoryNode(this, n.Id);
                        else if (n.Kind == "Chart")
                            node = new TreeChartNode(this, n.Id);
                        else
                        {
                            var tableNode = new TreeTableNode(this, n.Id) { Number = n.Number };
                            tableNode.Table = new Table(this, tableNode, n.Id) { Dirty = TableDirty.None };
                            node = tableNode;
                        }
                        node.Name = n.Name;
                        node.RowRead = n.RowRead;
                        node.RowWrite = n.RowWrite;
                        node.Permissions.Deserialize(n.Permissions);
                        nodes[n.ParentId].Add(node);
                        records.Remove(n);
                    }
                }
                IsLoaded = true;
            }
            catch (Exception ex) when (ex is DbException || ex is InvalidOperationException || ex is ArgumentException || ex is FormatException)
            {
                IsCorrupted = true;
            }
            return this;
        }

        /// <summary>
        /// Writes the project, its members and its tree, then every loaded table and dashboard that
        /// has changes.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Folder);
            new ProjectDAL(FileName).SaveProject(
                new ProjectRecord { Id = Id, Name = Name, CreatorId = Creator?.Id ?? Id64.Empty, CreatorName = Creator?.Name },
                Users.Select(kv => new ProjectUserRecord { Id = kv.Key.Id, UserName = kv.Key.UserName, Name = kv.Key.Name, Role = (int)kv.Value }),
                Root.GetDescendants().Select(n => new TreeNodeRecord
                {
                    Id = n.Id,
                    ParentId = n.Parent == Root ? Id64.Empty : n.Parent.Id,
                    Idx = n.Index,
                    Kind = n is TreeDirectoryNode ? "Directory" : n is TreeChartNode ? "Chart" : "Table",
                    Name = n.Name,
                    Number = (n as TreeTableNode)?.Number,
                    Permissions = n.Permissions.Serialize(),
                    RowRead = n.RowRead,
                    RowWrite = n.RowWrite
                }));
            foreach (var node in GetAllTableNodes())
            {
                if (node.Table.IsLoaded)
                    node.Table.Save();
            }
            foreach (var node in Root.GetDescendants().OfType<TreeChartNode>())
                node.Chart.Save();
        }
    }
}
