/*
 * Stores and reads named string settings in the [dbo].[DB_PROPERTY] table of a SQL Server
 * database, opening one connection per call. SetValue first counts the rows that have the name,
 * then runs either an update or an insert on the same open connection. GetValue reads the Value
 * column for a name.
 */
using System;
using System.Data.SqlClient;

namespace Cat.Desktop.SDK.Helpers
{
    public static class DbProperties
    {
        /// <summary>
        /// Задает вазначение свойства в Базе Данных Справочника
        /// </summary>
        public static void SetValue(string name, string value, string connectionString)
        {
            // The using block closes the connection on return and on any exception, including one
            // thrown by Open.
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                var exist = false;

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"select count([Name]) from [dbo].[DB_PROPERTY] where [Name]=@Name";
                    command.Parameters.AddWithValue("@Name", name);

                    // ExecuteScalar returns the single count. Any count above zero, duplicates
                    // included, selects the update branch.
                    exist = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }

                if (exist)
                {
                    // Update
                    using (var command = connection.CreateCommand())
                    {
                        // This sets Value on every row with the name, so duplicate names all
                        // receive the same value.
                        command.CommandText = $"update [dbo].[DB_PROPERTY] set [Value]=@Value where [Name]=@Name";
                        command.Parameters.AddWithValue("@Value", value);
                        command.Parameters.AddWithValue("@Name", name);

                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    // Insert
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = $"insert [dbo].[DB_PROPERTY]([Name],[Value]) values(@Name, @Value)";
                        command.Parameters.AddWithValue("@Name", name);
                        command.Parameters.AddWithValue("@Value", value);

                        command.ExecuteNonQuery();
                    }

                }

            }
        }

        /// <summary>
        /// Получить значение свойства из Базы данных справочника
        /// </summary>
        public static string GetValue(string name, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = $"select [Value] from [dbo].[DB_PROPERTY] where [Name]=@Name";
                    command.Parameters.AddWithValue("@Name", name);

                    // ExecuteScalar returns the first row's Value. With no matching row it returns
                    // null, and a NULL column comes back as DBNull.
                    var result = command.ExecuteScalar();
                    if (result == DBNull.Value)
                    {
                        return null;
                    }
                    else
                    {
                        // Casting null to string yields null, so a name with no row also returns
                        // null instead of throwing.
                        return (string)result;
                    }
                }

            }
        }
    }
}
