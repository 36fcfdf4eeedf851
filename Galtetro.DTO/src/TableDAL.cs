/*
 * Keeps one table's data in its own SQLite file, spread over seven SQL tables: settings, columns,
 * rows, cells, styles, merges and attachments. The constructor creates any table that is missing.
 * Each Get method reads one SQL table into records, and each Save method hands its records to
 * ReplaceAll, which swaps that table's whole content in one transaction. Parts are saved
 * independently, so saving columns leaves the stored cells untouched. Each call opens and closes
 * its own connection.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Dapper;

namespace Galtetro.DTO
{
    /// <summary>
    /// Reads and writes one table's file: its settings, columns, rows, the cells that hold
    /// something, the interned styles, the merges and the attachments. Each part is written whole,
    /// in one transaction, when the model marks it dirty.
    /// </summary>
    public class TableDAL
    {
        /// <summary>
        /// Same registration as in ProjectDAL; it must be in place before the first query maps an
        /// Id64 property, and the static constructor ensures this for this class.
        /// </summary>
        static TableDAL()
        {
            SqlMapper.AddTypeHandler(new Id64DapperHandler());
        }

        private readonly SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder();

        public TableDAL(string fileName)
        {
            // WAL journaling and synchronous mode off apply to every connection, since
            // GetConnection builds each one from this builder's connection string.
            connectionStringBuilder.JournalMode = SQLiteJournalModeEnum.Wal;
            connectionStringBuilder.SyncMode = SynchronizationModes.Off;
            connectionStringBuilder.DataSource = fileName;
            // Called here so that the Get methods also work on a new or empty file.
            CreateConfig();
        }

        private SQLiteConnection GetConnection()
        {
            // Returns a fresh, opened connection on each call; the callers' using blocks close it,
            // so nothing stays open between calls.
            return new SQLiteConnection(this.connectionStringBuilder.ConnectionString).OpenAndReturn();
        }

        public void CreateConfig()
        {
            using (var connection = GetConnection())
            {
                // Names are backquoted because Table, Column and Row are SQL keywords. The column
                // order of each table must match the positional VALUES lists of the Save methods.
                // CellMerge and CellAttachment have no key, so nothing stops duplicate rows there.
                connection.Execute("CREATE TABLE IF NOT EXISTS `Table`(`Id` INTEGER PRIMARY KEY, `FrozenCols` INTEGER NOT NULL, `DefaultStyleId` INTEGER NOT NULL, `BorderStyle` TEXT, `Title` TEXT, `Foot` TEXT, `SortRule` TEXT, `PageSetup` TEXT, `FilterInfo` TEXT, `RowOwnerLoad` INTEGER NOT NULL, `RowOwnerExclusive` INTEGER NOT NULL, `IsLocked` INTEGER NOT NULL, `HeaderHeights` TEXT, `ConsolidateSettings` TEXT, `RowOwnerLoadShare` TEXT, `ControlFormula` TEXT, `HeaderMode` INTEGER NOT NULL, `Checks` TEXT, `Ticket` TEXT);"
                    + "CREATE TABLE IF NOT EXISTS `Column`(`Id` INTEGER PRIMARY KEY, `Idx` INTEGER NOT NULL, `Caption` TEXT, `Formula` TEXT, `Width` INTEGER NOT NULL, `Visible` INTEGER NOT NULL, `IsLocked` INTEGER NOT NULL, `StyleId` INTEGER NOT NULL, `CaptionStyleId` INTEGER NOT NULL, `Permissions` TEXT, `Subtotal` INTEGER NOT NULL, `Consolidate` TEXT, `CaptionFormula` TEXT);"
                    + "CREATE TABLE IF NOT EXISTS `Row`(`Id` INTEGER PRIMARY KEY, `Idx` INTEGER NOT NULL, `Role` INTEGER NOT NULL, `Height` INTEGER NOT NULL, `Creator` INTEGER NOT NULL, `IsLocked` INTEGER NOT NULL, `Permissions` TEXT);"
                    + "CREATE TABLE IF NOT EXISTS `Cell`(`Id` INTEGER PRIMARY KEY, `RowId` INTEGER NOT NULL, `ColumnId` INTEGER NOT NULL, `Value` TEXT, `ValueType` TEXT, `Formula` TEXT, `StyleId` INTEGER NOT NULL, `IsExistManualInputValue` INTEGER NOT NULL, `HeaderFormula` TEXT, `CollectSource` TEXT, `IsLocked` INTEGER NOT NULL);"
                    + "CREATE TABLE IF NOT EXISTS `CellStyle`(`Id` INTEGER PRIMARY KEY, `Setting` TEXT NOT NULL);"
                    + "CREATE TABLE IF NOT EXISTS `CellMerge`(`TopRowId` INTEGER NOT NULL, `LeftColumnId` INTEGER NOT NULL, `BottomRowId` INTEGER NOT NULL, `RightColumnId` INTEGER NOT NULL);"
                    + "CREATE TABLE IF NOT EXISTS `CellAttachment`(`CellId` INTEGER NOT NULL, `Idx` INTEGER NOT NULL, `FileId` TEXT NOT NULL, `Name` TEXT);");
            }
        }

        /// <summary>
        /// Returns null when the table has never been saved to this file.
        /// </summary>
        public TableRecord GetTable()
        {
            using (var connection = GetConnection())
            {
                // SaveTable always deletes before inserting a single row, so the first row is the
                // only one.
                return connection.QueryFirstOrDefault<TableRecord>("SELECT * FROM `Table`");
            }
        }

        public List<TableColumnRecord> GetColumns()
        {
            using (var connection = GetConnection())
            {
                // Returns the columns in the table's order, by Idx.
                return connection.Query<TableColumnRecord>("SELECT * FROM `Column` ORDER BY `Idx`").ToList();
            }
        }

        public List<TableRowRecord> GetRows()
        {
            using (var connection = GetConnection())
            {
                return connection.Query<TableRowRecord>("SELECT * FROM `Row` ORDER BY `Idx`").ToList();
            }
        }

        public List<TableCellRecord> GetCells()
        {
            using (var connection = GetConnection())
            {
                // Cells come back in no set order; each record carries its RowId and ColumnId to
                // place it.
                return connection.Query<TableCellRecord>("SELECT * FROM `Cell`").ToList();
            }
        }

        public List<CellStyleRecord> GetStyles()
        {
            using (var connection = GetConnection())
            {
                return connection.Query<CellStyleRecord>("SELECT * FROM `CellStyle`").ToList();
            }
        }

        public List<CellMergeRecord> GetMerges()
        {
            using (var connection = GetConnection())
            {
                return connection.Query<CellMergeRecord>("SELECT * FROM `CellMerge`").ToList();
            }
        }

        public List<CellAttachmentRecord> GetAttachments()
        {
            using (var connection = GetConnection())
            {
                // Ordered by cell, then Idx, so each cell's attachments arrive together and in
                // list order.
                return connection.Query<CellAttachmentRecord>("SELECT * FROM `CellAttachment` ORDER BY `CellId`, `Idx`").ToList();
            }
        }

        public void SaveTable(TableRecord dto)
        {
            // The single settings row is wrapped in a one-element array so it goes through the
            // same delete-and-insert path as the list parts.
            ReplaceAll("Table", "INSERT INTO `Table` VALUES(@Id, @FrozenCols, @DefaultStyleId, @BorderStyle, @Title, @Foot, @SortRule, @PageSetup, @FilterInfo, @RowOwnerLoad, @RowOwnerExclusive, @IsLocked, @HeaderHeights, @ConsolidateSettings, @RowOwnerLoadShare, @ControlFormula, @HeaderMode, @Checks, @Ticket)", new[] { dto });
        }

        public void SaveColumns(IEnumerable<TableColumnRecord> dtos)
        {
            ReplaceAll("Column", "INSERT INTO `Column` VALUES(@Id, @Idx, @Caption, @Formula, @Width, @Visible, @IsLocked, @StyleId, @CaptionStyleId, @Permissions, @Subtotal, @Consolidate, @CaptionFormula)", dtos);
        }

        public void SaveRows(IEnumerable<TableRowRecord> dtos)
        {
            ReplaceAll("Row", "INSERT INTO `Row` VALUES(@Id, @Idx, @Role, @Height, @Creator, @IsLocked, @Permissions)", dtos);
        }

        public void SaveCells(IEnumerable<TableCellRecord> dtos)
        {
            ReplaceAll("Cell", "INSERT INTO `Cell` VALUES(@Id, @RowId, @ColumnId, @Value, @ValueType, @Formula, @StyleId, @IsExistManualInputValue, @HeaderFormula, @CollectSource, @IsLocked)", dtos);
        }

        public void SaveStyles(IEnumerable<CellStyleRecord> dtos)
        {
            ReplaceAll("CellStyle", "INSERT INTO `CellStyle` VALUES(@Id, @Setting)", dtos);
        }

        public void SaveMerges(IEnumerable<CellMergeRecord> dtos)
        {
            ReplaceAll("CellMerge", "INSERT INTO `CellMerge` VALUES(@TopRowId, @LeftColumnId, @BottomRowId, @RightColumnId)", dtos);
        }

        public void SaveAttachments(IEnumerable<CellAttachmentRecord> dtos)
        {
            ReplaceAll("CellAttachment", "INSERT INTO `CellAttachment` VALUES(@CellId, @Idx, @FileId, @Name)", dtos);
        }

        /// <summary>
        /// Empties one table and inserts the given rows, in one transaction: on failure the old
        /// rows stay.
        /// </summary>
        private void ReplaceAll<T>(string table, string insert, IEnumerable<T> dtos)
        {
            using (var connection = GetConnection())
            using (var tran = connection.BeginTransaction())
            {
                // The table name is interpolated, not bound, because SQL parameters cannot name
                // tables; every caller in this class passes a constant name.
                connection.Execute($"DELETE FROM `{table}`", null, tran);
                // Dapper runs the insert once per element. For example, saving three columns runs
                // one DELETE and three INSERTs, and an empty sequence leaves the table empty.
                connection.Execute(insert, dtos, tran);
                tran.Commit();
            }
        }
    }
}
