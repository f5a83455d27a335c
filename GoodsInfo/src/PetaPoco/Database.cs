// Stands in for PetaPoco's Database class (PetaPoco is not served by any registry): it runs SQL
// with positional @0, @1 ... arguments on the ADO.NET connection it is given and maps the rows
// to POCO properties by column name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PetaPoco
{
    public class Database : IDisposable
    {
        private static readonly Regex rxParams = new Regex(@"(?<!@)@(\d+)(?!\w)", RegexOptions.Compiled);

        private readonly IDbConnection _sharedConnection;

        /// <summary>
        /// The connection belongs to the caller: it is opened when needed and never closed here.
        /// </summary>
        public Database(IDbConnection connection)
        {
            _sharedConnection = connection;
        }

        public List<T> Fetch<T>(string sql, params object[] args)
        {
            var result = new List<T>();
            using (var cmd = CreateCommand(sql, args))
            using (var reader = cmd.ExecuteReader())
            {
                var columns = new PropertyInfo[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Columns without a writable, not ignored property of that name are skipped.
                    var name = reader.GetName(i);
                    columns[i] = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                                             && !p.IsDefined(typeof(IgnoreAttribute), true));
                }

                while (reader.Read())
                {
                    var poco = Activator.CreateInstance<T>();
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] == null)
                            continue;
                        columns[i].SetValue(poco, ChangeType(reader.GetValue(i), columns[i].PropertyType), null);
                    }
                    result.Add(poco);
                }
            }
            return result;
        }

        /// <summary>
        /// Throws unless the query returns exactly one row.
        /// </summary>
        public T Single<T>(string sql, params object[] args)
        {
            return Fetch<T>(sql, args).Single();
        }

        /// <summary>
        /// Returns default(T) for no row or a NULL value.
        /// </summary>
        public T ExecuteScalar<T>(string sql, params object[] args)
        {
            using (var cmd = CreateCommand(sql, args))
            {
                return (T)ChangeType(cmd.ExecuteScalar(), typeof(T));
            }
        }

        public void Dispose()
        {
        }

        private IDbCommand CreateCommand(string sql, object[] args)
        {
            if (_sharedConnection.State != ConnectionState.Open)
                _sharedConnection.Open();

            var cmd = _sharedConnection.CreateCommand();
            var added = new HashSet<int>();
            // Each @N takes the N-th argument; a repeated @N reuses its parameter.
            cmd.CommandText = rxParams.Replace(sql, m =>
            {
                int index = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                if (index >= args.Length)
                    throw new ArgumentOutOfRangeException(string.Format("Parameter '@{0}' specified but only {1} parameters supplied (in `{2}`)", index, args.Length, sql));
                if (added.Add(index))
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@" + index;
                    p.Value = args[index] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                return "@" + index;
            });
            return cmd;
        }

        private static object ChangeType(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null || value == DBNull.Value)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;

            var target = underlying ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(Guid))
                return value is byte[] bytes ? new Guid(bytes) : new Guid(value.ToString());
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
