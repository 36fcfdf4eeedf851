using System.Data.SQLite;
using Dapper;

namespace Galtetro.DTO
{
    public class ChartDAL
    {
        static ChartDAL()
        {
            // The handlers are registered in the static constructor, so they are in place before
            // any instance runs a query.
            SqlMapper.AddTypeHandler(new BinaryValueDapperHandler());
            SqlMapper.AddTypeHandler(new Id64DapperHandler());
        }

        private readonly SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

        public ChartDAL(string fileName)
        {
            connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
            connectionStringBuilder.SyncMode = SynchronizationModes.Off;
            connectionStringBuilder.DataSource = fileName;
            SetPragma();
            CreateConfig();
        }

        private SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(this.connectionStringBuilder.ConnectionString).OpenAndReturn();
        }

        private void SetPragma()
        {
            using (var connection = GetConnection())
            {
                connection.Execute("PRAGMA locking_mode=EXCLUSIVE;" );
            }
        }

        public void CreateConfig()
        {
            using (var connection = GetConnection())
            {
                connection.Execute($"CREATE TABLE IF NOT EXISTS `Chart`(\r\n`Id` INTEGER PRIMARY KEY,\r\n`Setting` TEXT NOT NULL\r\n);");
            }
        }

        public Chart GetChart()
        {
            using (var connection = GetConnection())
            {
                // This returns null when the table is empty. With several rows and no ORDER BY,
                // the row SQLite yields first is used.
                return connection.QueryFirstOrDefault<Chart>($"SELECT `Id`, `Setting` FROM `Chart`");
            }
        }

        public void SaveChart(Chart dto)
        {
            using (var connection = GetConnection())
            using (var tran = connection.BeginTransaction())
            {
                // An existing row with the same Id is replaced by the saved chart.
                connection.Execute($"INSERT OR REPLACE INTO `Chart`(`Id`, `Setting`) VALUES(@Id, @Setting)", dto, tran);
                // If Commit is not reached, disposing the transaction rolls back the insert.
                tran.Commit();
            }
        }
    }
}
