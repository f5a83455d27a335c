/*
 * Builds a SQLite connection string for a database file that must already exist. The mode defaults
 * to read-only, and pooling and foreign-key enforcement are always on.
 */
using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace Cat.Desktop.SDK.Services
{
    public class BaseService
    {
        public static string GetConnectionString(string dataSource, SqliteOpenMode mode = SqliteOpenMode.ReadOnly)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                throw new ArgumentNullException("DataSource cannot be null");
            }

            // A missing path fails here with FileNotFoundException, even when mode is
            // ReadWriteCreate, so a new empty database file is never made through this method.
            if (!File.Exists(dataSource))
            {
                throw new FileNotFoundException("Db file not found: " + dataSource);
            }

            return new SqliteConnectionStringBuilder
            {
                DataSource = dataSource,
                Pooling = true,
                Mode = mode,
                ForeignKeys = true,
            }.ConnectionString;
        }
    }
}
