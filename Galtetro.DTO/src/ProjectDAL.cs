/*
 * Keeps a project's own data in an SQLite file. The constructor points a connection string at the
 * file and creates the Project, ProjectUser and TreeNode tables if they are missing. The Get
 * methods each read one table, and SaveProject rewrites all three together. Every call opens its
 * own connection and closes it on return, so an instance holds no open connection and calls need
 * no order beyond construction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Dapper;

namespace Galtetro.DTO
{
    /// <summary>
    /// Reads and writes a project's file: the project itself, its members with their roles and
    /// the nodes of its tree. Each table lives in a file of its own (TableDAL).
    /// </summary>
    public class ProjectDAL
    {
        /// <summary>
        /// Registers the Id64 handler before any instance exists, so Id64 properties bind as 64-bit
        /// integers and read back from INTEGER columns.
        /// </summary>
        static ProjectDAL()
        {
            SqlMapper.AddTypeHandler(new Id64DapperHandler());
        }

        private readonly SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

        public ProjectDAL(string fileName)
        {
            // WAL journaling lets readers go on while a write is in progress; these settings apply
            // to every connection this instance opens.
            connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
            connectionStringBuilder.SyncMode = SynchronizationModes.Off;
            connectionStringBuilder.DataSource = fileName;
            CreateConfig();
        }

        private SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(this.connectionStringBuilder.ConnectionString).OpenAndReturn();
        }

        public void CreateConfig()
        {
            using (var connection = GetConnection())
            {
                // IF NOT EXISTS lets this run on an existing file without touching its rows. The
                // column order here is the order that the positional INSERTs in SaveProject rely
                // on.
                connection.Execute("CREATE TABLE IF NOT EXISTS `Project`(`Id` INTEGER PRIMARY KEY, `Name` TEXT NOT NULL, `CreatorId` INTEGER NOT NULL, `CreatorName` TEXT);"
                    + "CREATE TABLE IF NOT EXISTS `ProjectUser`(`Id` INTEGER PRIMARY KEY, `UserName` TEXT, `Name` TEXT, `Role` INTEGER NOT NULL);"
                    + "CREATE TABLE IF NOT EXISTS `TreeNode`(`Id` INTEGER PRIMARY KEY, `ParentId` INTEGER NOT NULL, `Idx` INTEGER NOT NULL, `Kind` TEXT NOT NULL, `Name` TEXT, `Number` TEXT, `Permissions` TEXT, `RowRead` INTEGER NOT NULL, `RowWrite` INTEGER NOT NULL);");
            }
        }

        /// <summary>
        /// Returns null when the project has never been saved to this file.
        /// </summary>
        public ProjectRecord GetProject()
        {
            using (var connection = GetConnection())
            {
                return connection.QueryFirstOrDefault<ProjectRecord>("SELECT * FROM `Project`");
            }
        }

        public List<ProjectUserRecord> GetUsers()
        {
            using (var connection = GetConnection())
            {
                return connection.Query<ProjectUserRecord>("SELECT * FROM `ProjectUser`").ToList();
            }
        }

        public List<TreeNodeRecord> GetTreeNodes()
        {
            using (var connection = GetConnection())
            {
                // Sorting by parent, then Idx, returns each node's children together and in
                // sibling order.
                return connection.Query<TreeNodeRecord>("SELECT * FROM `TreeNode` ORDER BY `ParentId`, `Idx`").ToList();
            }
        }

        /// <summary>
        /// Writes the project, its members and its tree whole, in one transaction.
        /// </summary>
        public void SaveProject(ProjectRecord project, IEnumerable<ProjectUserRecord> users, IEnumerable<TreeNodeRecord> nodes)
        {
            using (var connection = GetConnection())
            using (var tran = connection.BeginTransaction())
            {
                // Deleting first makes the save a full replacement. An empty users or nodes
                // sequence leaves that table empty, and a failure before Commit leaves the
                // previous rows in place.
                connection.Execute("DELETE FROM `Project`; DELETE FROM `ProjectUser`; DELETE FROM `TreeNode`;", null, tran);
                connection.Execute("INSERT INTO `Project` VALUES(@Id, @Name, @CreatorId, @CreatorName)", project, tran);
                connection.Execute("INSERT INTO `ProjectUser` VALUES(@Id, @UserName, @Name, @Role)", users, tran);
                connection.Execute("INSERT INTO `TreeNode` VALUES(@Id, @ParentId, @Idx, @Kind, @Name, @Number, @Permissions, @RowRead, @RowWrite)", nodes, tran);
                tran.Commit();
            }
        }
    }
}
