using System;
using System.Data;
using System.Data.SqlClient;

namespace DALRETRO.AppServices.Utils
{
    /// <summary>
    /// Команда SQL на отдельном соединении с базой текущей сессии; выполнение можно отменить из другого потока
    /// </summary>
    public class SqlCommandHelper
    {
        private readonly CommandType commandType;
        private readonly string commandText;
        private SqlCommand command;

        public SqlCommandHelper(CommandType commandType, string commandText)
        {
            this.commandType = commandType;
            this.commandText = commandText;
        }

        /// <summary>
        /// Выполнить команду и вернуть первое значение первой строки (для object — выполнить без результата)
        /// </summary>
        public TSource Execute<TSource>()
        {
            using (var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandType = commandType;
                    cmd.CommandText = commandText;
                    cmd.CommandTimeout = 0;
                    command = cmd;
                    try
                    {
                        var result = cmd.ExecuteScalar();
                        if (result == null || result == DBNull.Value)
                            return default(TSource);

                        return (TSource)Convert.ChangeType(result, Nullable.GetUnderlyingType(typeof(TSource)) ?? typeof(TSource));
                    }
                    finally
                    {
                        command = null;
                    }
                }
            }
        }

        /// <summary>
        /// Отменить выполняемую команду
        /// </summary>
        public void Cancel()
        {
            command?.Cancel();
        }
    }
}
