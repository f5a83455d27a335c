using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DALRETRO.AppServices.Utils
{
    /// <summary>
    /// Сведения о сервере и базе для оптимизации и команды очистки журналов
    /// </summary>
    public static class DbOptimizationContext
    {
        /// <summary>
        /// Вид файла базы (sys.master_files.type)
        /// </summary>
        public enum Memory
        {
            MdfDatabase = 0,
            LdfDatabase = 1
        }

        /// <summary>
        /// Сжатие журнала транзакций базы программы
        /// </summary>
        public const string clearDalretroLdfStage =
            "declare @fileId int = (select top 1 file_id from sys.database_files where type = 1); dbcc shrinkfile(@fileId, 1);";

        /// <summary>
        /// Сжатие журнала транзакций tempdb
        /// </summary>
        public const string clearTempdbLdfStage =
            "use tempdb; declare @fileId int = (select top 1 file_id from sys.database_files where type = 1); dbcc shrinkfile(@fileId, 1);";

        private static SqlConnection OpenConnection()
        {
            var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Редакция SQL Server
        /// </summary>
        public static string GetDbEdition()
        {
            using (var connection = OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select cast(serverproperty('Edition') as nvarchar(128))";
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Размер файлов базы <paramref name="database"/> вида <paramref name="fileType"/> (Memory) в МБ
        /// </summary>
        public static async Task<double> GetDbSizeMb(string database, int fileType)
        {
            using (var connection = OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select sum(cast(size as bigint)) * 8 / 1024.0 from sys.master_files where database_id = db_id(@database) and type = @type";
                command.Parameters.AddWithValue("@database", database);
                command.Parameters.AddWithValue("@type", fileType);
                var result = await command.ExecuteScalarAsync().ConfigureAwait(false);
                return result == null || result == DBNull.Value ? 0 : Convert.ToDouble(result);
            }
        }

        /// <summary>
        /// Память, занятая процессом SQL Server, в МБ (нужно право VIEW SERVER STATE)
        /// </summary>
        public static double GetSqlServerRamConsumption()
        {
            using (var connection = OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select physical_memory_in_use_kb / 1024.0 from sys.dm_os_process_memory";
                var result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? 0 : Convert.ToDouble(result);
            }
        }
    }
}
