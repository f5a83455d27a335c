/*
 * Creates a throwaway catalog image: a SQLite file in its own temporary folder, built from the
 * schema the test passes in. Rows are added through Insert, and CData builds the encrypted field
 * values a row stores. Every Execute and Insert opens and closes its own connection with pooling
 * off, so no handle stays on the file between calls. Tests can then copy the file, hand it to the
 * code under test or delete it. Dispose removes the whole folder.
 */
using System;
using System.IO;
using System.Linq;
using Cat.Desktop.SDK;
using Cat.Desktop.SDK.Services;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.Data.Sqlite;

namespace DALRETRO.Tests.Catalogs
{
    /// <summary>
    /// Небольшой образ справочников "catalogs.dev.7.0.db" во временной папке; строки и зашифрованные CData задаёт тест.
    /// </summary>
    internal sealed class CatalogImage : IDisposable
    {
        /// <summary>
        /// Тестовый ключ шифрования (не ключ программы).
        /// </summary>
        public static readonly CatalogsEncryptionOptions TestKey = new CatalogsEncryptionOptions
        {
            Key = Convert.ToBase64String(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray()),
            IV = Convert.ToBase64String(Enumerable.Range(101, 16).Select(i => (byte)i).ToArray())
        };

        public string Directory { get; }

        public string Path { get; }

        public CatalogImage(string schema)
        {
            // A new folder per image, so parallel or repeated tests never share files.
            Directory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "catalogs-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            // The file name follows the catalog image pattern with dev and 7.0, and the sync tests
            // expect a 7.1 image to follow it.
            Path = System.IO.Path.Combine(Directory, "catalogs.dev.7.0.db");
            // Opening the first connection creates the file, so the schema is in place before the
            // constructor returns.
            Execute(schema);
        }

        public void Execute(string sql)
        {
            using (var connection = new SqliteConnection($"Data Source={Path};Pooling=False"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Вставляет строку: имена свойств объекта — имена столбцов, значения передаются параметрами.
        /// </summary>
        public void Insert(string table, object row)
        {
            var properties = row.GetType().GetProperties();
            using (var connection = new SqliteConnection($"Data Source={Path};Pooling=False"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Table and column names go into the SQL as they are, so property names must
                    // be real column names. Values go through parameters named after the same
                    // properties, so the order GetProperties returns them in does not matter.
                    command.CommandText = $"INSERT INTO {table} ({string.Join(", ", properties.Select(p => p.Name))}) " +
                                          $"VALUES ({string.Join(", ", properties.Select(p => "$" + p.Name))})";
                    foreach (var property in properties)
                    {
                        var value = property.GetValue(row);
                        // A Guid is stored as its string form and a DateTime as yyyy-MM-dd
                        // HH:mm:ss text, to fit the TEXT columns of the schemas. A null property
                        // becomes DBNull, leaving the column NULL.
                        command.Parameters.AddWithValue("$" + property.Name,
                            value is Guid guid ? guid.ToString()
                            : value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss")
                            : value ?? DBNull.Value);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// CData так, как его хранит образ: MessagePack полей, по желанию сжатый, зашифрованный AES, в Base64.
        /// </summary>
        public static string CData(object fields, bool compress = false, CatalogsEncryptionOptions key = null)
        {
            // The contractless resolver serializes anonymous and plain objects that carry no
            // MessagePack attributes.
            var bytes = MessagePackSerializer.Serialize(fields.GetType(), fields, ContractlessStandardResolver.Options);
            // Compression has to run on the serialized bytes before encryption, since the
            // encrypted output would not compress.
            if (compress)
                bytes = new CompressionService().Compress(bytes);
            // The key defaults to TestKey, so every value produced without an explicit key is
            // encrypted the same way.
            using (var encryption = new EncryptionService(key ?? TestKey))
            {
                return Convert.ToBase64String(encryption.Encrypt(bytes));
            }
        }

        public void Dispose()
        {
            // Clears the SQLite pools and runs finalizers, so connections that other code opened
            // on this file release it before the folder is deleted. An IOException from a file
            // still held is ignored rather than failing the test.
            SqliteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            try { System.IO.Directory.Delete(Directory, true); } catch (IOException) { }
        }
    }
}
