// Stand-in for Cat.Sync.SQLite.SDK.SQLiteSynchronizer of the catalog maker's Cat.Sync SDK (written from its callers).
// Protocol of this stand-in, against SynchronizerOptions.ServerBaseUri:
//   GET /api/sync/batch?revision=R[&structVersion=S] -> 204 up to date, 409 other struct version,
//       200 batch JSON (see SQLiteBatchDefinition), plain or GZip-compressed;
//   GET /api/sync/image[?structVersion=S] -> 200 image file named "catalogs.{env}.{struct}.{sync}.db" in
//       Content-Disposition, plain or GZip-compressed.
// The image's data revision is kept in PRAGMA user_version, its struct version is the highest
// Maintain_InstalledScripts.ID when that table exists.
using Cat.Sync.SDK.Helpers;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK.Models;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Cat.Sync.SQLite.SDK
{
    public class SQLiteSynchronizer : IDisposable
    {
        private readonly SQLiteSynchronizerOptions _options;
        private readonly HttpClient _client = new HttpClient();

        public SQLiteSynchronizer(SQLiteSynchronizerOptions options)
        {
            _options = options ?? new SQLiteSynchronizerOptions();
        }

        /// <summary>
        /// Asks the server for the changes the image lacks.
        /// </summary>
        public async Task<SQLiteBatchResponse> BuildSynchronizationBatch(SQLiteBatchRequest request)
        {
            try
            {
                int revision;
                int? structVersion = null;
                using (var connection = new SqliteConnection(request.ConnectionString))
                {
                    connection.Open();
                    revision = Convert.ToInt32(Scalar(connection, "PRAGMA user_version;"));
                    if (Convert.ToInt64(Scalar(connection, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'Maintain_InstalledScripts'")) > 0)
                    {
                        var maxScript = Scalar(connection, "SELECT MAX(ID) FROM Maintain_InstalledScripts");
                        if (maxScript != null && maxScript != DBNull.Value)
                            structVersion = Convert.ToInt32(maxScript);
                    }
                }

                var uri = $"{_options.ServerBaseUri?.TrimEnd('/')}/api/sync/batch?revision={revision}"
                          + (structVersion.HasValue ? $"&structVersion={structVersion.Value}" : "");

                HttpResponseMessage response;
                try
                {
                    response = await _client.GetAsync(uri);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    LogException(ex);
                    return new SQLiteBatchResponse { State = PreflightBatchResponse.ResponseState.ErrorNoInternet, ErrorMessage = ex.Message };
                }

                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.NoContent)
                        return new SQLiteBatchResponse { State = PreflightBatchResponse.ResponseState.NoMergeRequired };

                    if (response.StatusCode == HttpStatusCode.Conflict)
                        return new SQLiteBatchResponse { State = PreflightBatchResponse.ResponseState.SchemaMismatch };

                    if (!response.IsSuccessStatusCode)
                    {
                        return new SQLiteBatchResponse
                        {
                            State = PreflightBatchResponse.ResponseState.InternalUnexpectedError,
                            ErrorMessage = $"{(int)response.StatusCode} {response.ReasonPhrase}"
                        };
                    }

                    var body = CompressHelper.TryDecompress(await response.Content.ReadAsByteArrayAsync());
                    var batch = JsonConvert.DeserializeObject<SQLiteBatchDefinition>(
                        Encoding.UTF8.GetString(body),
                        new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

                    if (batch?.Catalogs == null || batch.Catalogs.Count == 0)
                        return new SQLiteBatchResponse { State = PreflightBatchResponse.ResponseState.NoMergeRequired };

                    return new SQLiteBatchResponse
                    {
                        State = PreflightBatchResponse.ResponseState.BatchDefinition,
                        BatchDefinition = batch,
                        Catalogs = batch.Catalogs.Select(p => new SQLiteBatchResponse.CatalogModel
                        {
                            Name = p.Name ?? p.Table,
                            History = p.History ?? new List<Cat.Sync.SDK.Models.JsonIndex.CatalogHistoryItem>()
                        }).ToList()
                    };
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                return new SQLiteBatchResponse { State = PreflightBatchResponse.ResponseState.InternalUnexpectedError, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Applies a batch to the image in one transaction: deletes, then whole-row upserts, then the
        /// new revision. Any failure rolls everything back.
        /// </summary>
        public Task<SQLiteExecutionBatchResponse> ExecuteSynchronizationBatch(SQLiteExecutionBatchRequest request)
        {
            try
            {
                using (var connection = new SqliteConnection(request.ConnectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var catalog in request.BatchDefinition.Catalogs)
                        {
                            var table = Quote(catalog.Table);

                            foreach (var key in catalog.Deletes ?? new List<object>())
                            {
                                using (var command = connection.CreateCommand())
                                {
                                    command.Transaction = transaction;
                                    command.CommandText = $"DELETE FROM {table} WHERE {Quote(catalog.Key ?? "ID")} = $key";
                                    command.Parameters.AddWithValue("$key", key ?? DBNull.Value);
                                    command.ExecuteNonQuery();
                                }
                            }

                            foreach (var row in catalog.Upserts ?? new List<Dictionary<string, object>>())
                            {
                                var columns = row.Keys.ToList();
                                using (var command = connection.CreateCommand())
                                {
                                    command.Transaction = transaction;
                                    command.CommandText = $"INSERT OR REPLACE INTO {table} ({string.Join(", ", columns.Select(Quote))}) " +
                                                          $"VALUES ({string.Join(", ", columns.Select((c, i) => "$p" + i))})";
                                    for (var i = 0; i < columns.Count; i++)
                                        command.Parameters.AddWithValue("$p" + i, row[columns[i]] ?? DBNull.Value);
                                    command.ExecuteNonQuery();
                                }
                            }
                        }

                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = transaction;
                            // PRAGMA takes no parameters; the value is an int.
                            command.CommandText = $"PRAGMA user_version = {request.BatchDefinition.Revision};";
                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                }

                return Task.FromResult(new SQLiteExecutionBatchResponse { IsSucceed = true });
            }
            catch (Exception ex)
            {
                LogException(ex);
                return Task.FromResult(new SQLiteExecutionBatchResponse { IsSucceed = false });
            }
        }

        /// <summary>
        /// Downloads a whole image into the request's folder under the name the server gives.
        /// </summary>
        public async Task<SQLiteImageResponse> DownloadDatabaseImage(SQLiteImageRequest request)
        {
            string partPath = null;
            try
            {
                var uri = $"{_options.ServerBaseUri?.TrimEnd('/')}/api/sync/image"
                          + (request.Version.HasValue ? $"?structVersion={request.Version.Value}" : "");

                HttpResponseMessage response;
                try
                {
                    response = await _client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                {
                    return new SQLiteImageResponse { State = SQLiteImageResponse.ResponseState.ErrorNoInternet, ErrorMessage = ex.Message };
                }

                using (response)
                {
                    if (!response.IsSuccessStatusCode)
                        return Failed(SQLiteImageResponse.ResponseState.ErrorUnexpected, $"{(int)response.StatusCode} {response.ReasonPhrase}");

                    var disposition = response.Content.Headers.ContentDisposition;
                    var fileName = (disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"');
                    var nameMatch = Regex.Match(fileName ?? "", @"^catalogs\.(dev|prod)\.([0-9]+)\.([0-9]+)\.db$");
                    if (!nameMatch.Success)
                        return Failed(SQLiteImageResponse.ResponseState.ErrorUnexpected, $"Server sent an image named '{fileName}'");

                    var length = response.Content.Headers.ContentLength;
                    var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(request.Directory)));
                    if (length.HasValue && drive.AvailableFreeSpace <= length.Value)
                        return Failed(SQLiteImageResponse.ResponseState.ErrorLowDiskSpace, "Not enough disk space for the image");

                    partPath = Path.Combine(request.Directory, fileName + ".part");
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(partPath, FileMode.Create))
                    {
                        await input.CopyToAsync(output);
                    }

                    var filePath = Path.Combine(request.Directory, fileName);
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    if (IsGZipFile(partPath))
                    {
                        using (var input = new GZipStream(File.OpenRead(partPath), CompressionMode.Decompress))
                        using (var output = new FileStream(filePath, FileMode.Create))
                        {
                            input.CopyTo(output);
                        }
                        File.Delete(partPath);
                    }
                    else
                    {
                        File.Move(partPath, filePath);
                    }
                    partPath = null;

                    return new SQLiteImageResponse
                    {
                        IsSucceed = true,
                        State = SQLiteImageResponse.ResponseState.Ok,
                        Version = int.Parse(nameMatch.Groups[2].Value),
                        FilePath = filePath
                    };
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                return Failed(SQLiteImageResponse.ResponseState.ErrorUnexpected, ex.Message);
            }
            finally
            {
                if (partPath != null && File.Exists(partPath))
                    File.Delete(partPath);
            }
        }

        private static SQLiteImageResponse Failed(SQLiteImageResponse.ResponseState state, string message)
        {
            return new SQLiteImageResponse { IsSucceed = false, State = state, ErrorMessage = message };
        }

        private static bool IsGZipFile(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return stream.ReadByte() == 0x1F && stream.ReadByte() == 0x8B;
            }
        }

        private static object Scalar(SqliteConnection connection, string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Quotes a table or column name, so a name from the server can only ever be a name.
        /// </summary>
        private static string Quote(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new InvalidDataException("A batch names no table or column");
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private void LogException(Exception ex)
        {
            _options.Infrastructure?.ExceptionLogger?.Invoke(ex);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
