/*
 * Inserts a sequence of objects into a SQLite table with one INSERT command whose columns and
 * parameters come from the type's System-typed properties. The command is built once and run once
 * per item, with only the parameter values changing between runs. Column names equal property
 * names, so the target table needs a column for each included property. Guid values are written as
 * text to match GuidTypeHandler.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace Cat.Desktop.SDK.Helpers
{
    public static class SqliteBulkInsertHelper
    {
        public static void Insert<T>(SqliteConnection connection, string tableName, IEnumerable<T> list, SqliteTransaction transaction = null)
        {
            using var command = connection.CreateCommand();
            // Properties whose type lives in the System namespace, such as int, string, Guid,
            // DateTime and Nullable<T>, are kept, and types from other namespaces get no column.
            // Sorting by name fixes the column order, e.g. Code, ID, Name.
            var properties = TypeDescriptor.GetProperties(typeof(T))
                .Cast<PropertyDescriptor>()
                .Where(propertyInfo => propertyInfo.PropertyType.Namespace?.Equals("System") ?? false)
                .OrderBy(p => p.Name)
                .ToArray();
            command.CommandType = CommandType.Text;

            var columnNames = new StringBuilder();
            var columnValues = new StringBuilder();
            foreach (var propertyInfo in properties)
            {
                // Object-typed properties are skipped here and again in the value loop, so both
                // loops work on the same set of parameters.
                if (propertyInfo.PropertyType.Name == "Object")
                    continue;

                var valueName = $"@{propertyInfo.Name}";
                // The first column goes in without a leading comma, so the lists read like Code,
                // ID, Name and @Code, @ID, @Name.
                if (columnNames.Length > 0)
                {
                    columnNames.Append($", {propertyInfo.Name}");
                    columnValues.Append($", {valueName}");
                }
                else
                {
                    columnNames.Append($"{propertyInfo.Name}");
                    columnValues.Append($"{valueName}");
                }
                // A property type not named below still gets a column
                // but no parameter, so setting its value below fails.
                switch (propertyInfo.PropertyType.Name)
                {
                    case "Guid":
                    case "DateTime":
                    case "String":
                    case "TimeSpan":
                        // DateTime and TimeSpan values are handed to Microsoft.Data.Sqlite as
                        // objects and stored in its text form.
                        _ = command.Parameters.Add(valueName, SqliteType.Text);
                        break;

                    case "Byte":
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "Boolean":
                        // Booleans are stored as 0 or 1.
                        _ = command.Parameters.Add(valueName, SqliteType.Integer);
                        break;

                    case "Single":
                    case "Double":
                    case "Decimal":
                        // Decimals are stored as floating-point numbers, and DecimalTypeHandler
                        // turns them back into decimal when Dapper reads them.
                        _ = command.Parameters.Add(valueName, SqliteType.Real);
                        break;

                    case "Nullable`1":
                        // Nullable`1 is the runtime name of Nullable<T>, so the inner type decides
                        // the column type: decimal? gets Real and DateTime? gets Text.
                        var generics = propertyInfo.PropertyType.GetGenericArguments();

                        if (generics.Any())
                        {
                            switch (generics[0].Name)
                            {
                                case "Guid":
                                case "DateTime":
                                case "String":
                                case "TimeSpan":
                                    _ = command.Parameters.Add(valueName, SqliteType.Text);
                                    break;

                                case "Byte":
                                case "Int16":
                                case "Int32":
                                case "Int64":
                                case "Boolean":
                                    _ = command.Parameters.Add(valueName, SqliteType.Integer);
                                    break;

                                case "Single":
                                case "Double":
                                case "Decimal":
                                    _ = command.Parameters.Add(valueName, SqliteType.Real);
                                    break;
                            }
                        }

                        break;
                }
            }

            // The table name goes into the text exactly as given, with no quoting.
            command.CommandText = $"INSERT INTO {tableName} ({columnNames}) VALUES ({columnValues})";
            // Passing the caller's transaction lets all inserts commit together, and without one
            // each statement commits on its own.
            command.Transaction = transaction;

            foreach (var entity in list)
            {
                foreach (var property in properties)
                {
                    if (property.PropertyType.Name == "Object")
                        continue;

                    var value = property.GetValue(entity);
                    // Guid and Guid? are detected by type so they can be written with ToString()
                    // instead of as raw Guid objects, and a null Guid? becomes SQL NULL.
                    var isGuid = property.PropertyType == typeof(Guid) || 
                        (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) && property.PropertyType.GetGenericArguments()[0] == typeof(Guid));

                    if (isGuid)
                    {
                        if (value != null)
                        {
                            command.Parameters[$"@{property.Name}"].Value = value.ToString();
                        }
                        else
                        {
                            command.Parameters[$"@{property.Name}"].Value = DBNull.Value;
                        }
                    }
                    else
                    {
                        // C# null is replaced by DBNull.Value, which is how ADO.NET parameters
                        // express SQL NULL.
                        command.Parameters[$"@{property.Name}"].Value = value ?? DBNull.Value;
                    }
                }

                // Each item reruns the same command, so an empty list executes nothing.
                _ = command.ExecuteNonQuery();
            }
        }
    }
}
