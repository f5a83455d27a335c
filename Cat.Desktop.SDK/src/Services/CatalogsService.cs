/*
 * Keeps a folder of SQLite catalog images for one environment. New images come from an instance's
 * archive and SQL scripts, from a downloaded image, from server synchronization or from an archive
 * file, and old ones are pruned. The instance caches the folder's images in _images. Methods that
 * change the folder set _imagesReloadRequired instead of reloading, and the entry points that read
 * the cache reload first when it is set. A metadata subfolder holds empty stamp files named
 * hash_crc, written when an integrity check passes or an instance archive is marked processed, so
 * later runs skip rechecking images and re-extracting archives. The static SqliteSyncOptions must
 * be assigned before the constructor or the static SynchronizeImage runs, because both build a
 * SQLiteSynchronizer from it.
 */
using Cat.Desktop.SDK.Helpers;
using Cat.Sync.SDK;
using Cat.Sync.SDK.Models;
using Cat.Sync.SQLite.SDK;
using Cat.Sync.SQLite.SDK.Models;
using Dapper;
using SharpCompress.Common;
using SharpCompress.Readers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Disposable because it owns the SQLiteSynchronizer created in the constructor. The static
    /// members work without an instance and take the folder and environment as arguments.
    /// </summary>
    public class CatalogsService : IDisposable
    {
        #region Private heap

        /// <summary>
        /// Root folder holding the *.db images together with its temp and metadata subfolders.
        /// </summary>
        private readonly string _catalogsDirectory;
        /// <summary>
        /// Only images whose parsed EnvName equals this value are loaded, and it goes into every
        /// image file name this instance creates. The value "prod" selects the prod archive; any
        /// other value selects the dev one.
        /// </summary>
        private readonly string _envName;
        /// <summary>
        /// Owned by this instance and released in Dispose.
        /// </summary>
        private readonly SQLiteSynchronizer _synchronizer;
        /// <summary>
        /// Cached images of this environment. The list may be stale while _imagesReloadRequired is
        /// set, so readers call ReloadImages first.
        /// </summary>
        private List<CatalogImageInfo> _images;

        /// <summary>
        /// Returns the structure version the application needs, or null when none is known yet. A
        /// null makes most steps return early without changing anything.
        /// </summary>
        private readonly Func<int?> _getRequiredStructVersionFunc;
        /// <summary>
        /// Called by DownloadImage to record the version of a downloaded image when no version was
        /// required before.
        /// </summary>
        private readonly Action<int> _setRequiredStrcutVersionFunc;
        private readonly Action<Exception> _logExceptionFunc;
        private readonly Action<string> _logMessageFunc;

        /// <summary>
        /// Same path as the temp folder that EnsureDirectories creates; the script step builds its
        /// working copy here.
        /// </summary>
        private readonly string _tempDirectory;

        /// <summary>
        /// Флаг для отложенной перезагрузки образов БД.
        /// </summary>
        private bool _imagesReloadRequired;

        #endregion

        /// <summary>
        /// Количество версий структуры для хранения
        /// </summary>
        private const int RETENTION_POLICY_STRUCT_VERSIONS_COUNT = 2;

        /// <summary>
        /// Множитель размера файла образа БД SQLite, который необходимо добавить к размеру основного файла, при наличии журнала.
        /// </summary>
        private const double SQLITE_JOURNAL_SIZE_MULTIPLIER = 1.5;

        /// <summary>
        /// Read whenever an instance or the static SynchronizeImage creates a SQLiteSynchronizer,
        /// so it must be assigned beforehand.
        /// </summary>
        public static SQLiteSynchronizerOptions SqliteSyncOptions { get; set; }

        public CatalogsService(string catalogsDirectory,
                               string envName,
                               Func<int?> getRequiredStructVersionFunc,
                               Action<int> setRequiredStrcutVersionFunc,
                               Action<Exception> logExceptionFunc,
                               Action<string> logMessageFunc)
        {
            // The subfolders are created before loading. LoadImages lists the main folder, and
            // CreateDirectory on a subfolder also creates a missing main folder.
            _catalogsDirectory = catalogsDirectory;
            _envName = envName;
            _synchronizer = new SQLiteSynchronizer(SqliteSyncOptions);
            _getRequiredStructVersionFunc = getRequiredStructVersionFunc;
            _setRequiredStrcutVersionFunc = setRequiredStrcutVersionFunc;
            _logExceptionFunc = logExceptionFunc;
            _logMessageFunc = logMessageFunc;

            _tempDirectory = Path.Combine(_catalogsDirectory, "temp");
            EnsureDirectories(_catalogsDirectory);
            ReloadImages();
        }

        /// <summary>
        /// Перезагрузка списка образов.
        /// </summary>
        private void ReloadImages()
        {
            // Replaces the whole cache but does not clear _imagesReloadRequired, so once the flag
            // is set each later entry point reloads from disk again.
            _images = LoadImages(_catalogsDirectory, _envName, _logExceptionFunc);
        }

        /// <summary>
        /// Получение образов из папки БД.
        /// </summary>
        private static List<CatalogImageInfo> LoadImages(string catalogsDirectory, string envName, Action<Exception> logExceptionFunc)
        {
            // Builds the list from the *.db files in the folder. Each file is parsed into a
            // CatalogImageInfo and kept only if its environment matches. It is marked as already
            // checked when the metadata holds a CRC for its hash.
            var checkedImages = LoadMetadata(catalogsDirectory);

            var result = new List<CatalogImageInfo>(); // реестр доступных образов.

            // получение из папки
            var files = Directory.GetFiles(catalogsDirectory, "*.db");
            // GetFiles without a search option lists only the top level, so working copies in temp
            // are never loaded.
            foreach (var file in files)
            {
                // A file that CatalogImageInfo cannot handle is logged and skipped, so one bad
                // file does not stop the whole load.
                try
                {
                    var catalogImage = new CatalogImageInfo(file);

                    if (catalogImage.EnvName != envName)
                        continue;

                    // A stamp with this hash counts as a passed integrity check, so IntegrityCheck
                    // returns true for this image without opening the database.
                    if (checkedImages.TryGetValue(catalogImage.Hash, out var crc))
                    {
                        catalogImage.Crc = crc;
                        catalogImage.IsIntegrityCheckCompleted = true;
                    }

                    result.Add(catalogImage);
                }
                catch (Exception ex)
                {
                    logExceptionFunc(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps hash to CRC from the stamp file names in the metadata folder; for example, a file
        /// named 123_456 yields 123 → 456. A missing folder gives an empty map.
        /// </summary>
        private static IDictionary<long, long> LoadMetadata(string catalogsDirectory)
        {
            var metadataDirectoryFullPath = Path.Combine(catalogsDirectory, "metadata");

            if (!Directory.Exists(metadataDirectoryFullPath))
                return new Dictionary<long, long>();

            // получение образов прошедших гарантированно проверку
            var metaRegex = new Regex(@"^(-?(?:\d{1,10}))_(-?(?:\d{1,19}))$");
            // The pattern takes a signed hash of up to 10 digits, an underscore, and a signed CRC
            // of up to 19 digits, anchored at both ends. A name that does not fit, or a number
            // beyond long's range, makes long.Parse throw. The catch turns that into null, which
            // the Where drops.
            var metaItems = Directory.GetFiles(metadataDirectoryFullPath)
                                     .Select(p => // мапинг к crc и path
                                     {
                                         try
                                         {
                                             var match = metaRegex.Match(Path.GetFileName(p));
                                             return new { Hash = long.Parse(match.Groups[1].ToString()), Crc = long.Parse(match.Groups[2].ToString()) };
                                         }
                                         catch
                                         {
                                             return null;
                                         }
                                     })
                                     .Where(p => p != null);

            var metaItemsResult = new Dictionary<long, long>();
            var seenHashes = new HashSet<long>(); // Запоминаем, что мы видели этот хэш (даже если там коллизия)

            // Example: for stamps 5_10, 5_11 and 5_12, the first adds 5 → 10. The second finds 5
            // already present, removes it and records 5 as seen. The third is skipped, so hash 5
            // ends with no entry at all.
            foreach (var item in metaItems)
            {
                // A hash found twice stays excluded however many more stamps carry it.
                if (seenHashes.Contains(item.Hash))
                    continue;

                if (metaItemsResult.ContainsKey(item.Hash))
                {
                    // ИНВАЛИДАЦИЯ:
                    // Мы нашли второй metadata файл с тем же именем.
                    // Это руками или с бэкенда прислали какую-то хрень.
                    // Удаляем из словаря и запоминаем, что это плохой файл.
                    metaItemsResult.Remove(item.Hash);
                    seenHashes.Add(item.Hash);
                }
                else
                {
                    metaItemsResult.Add(item.Hash, item.Crc);
                }
            }

            return metaItemsResult;
        }

        /// <summary>
        /// Обработка пришедшего образа БД из экземпляра приложения.
        /// </summary>
        /// <param name="instanceDirectory">Директория приложения.</param>
        public async Task<HandleCatalogsFromInstanceResult> HandleCatalogsFromInstance(string instanceDirectory)
        {
            // The archive step runs first and may set _imagesReloadRequired. The script step
            // reloads on entry, so it sees an image the archive step just added and can build on
            // it.
            var imageResult = await HandleImageFromInstance(instanceDirectory);
            if (imageResult != HandleCatalogsFromInstanceResult.ResultState.Ok)
            {
                return new HandleCatalogsFromInstanceResult
                {
                    State = imageResult
                };
            }

            // Reached only when the archive step returned Ok; a LowDiskSpace there stops before
            // any script runs.
            var scriptsResult = HandleScriptsFromInstance(instanceDirectory);
            if (scriptsResult != HandleCatalogsFromInstanceResult.ResultState.Ok)
            {
                return new HandleCatalogsFromInstanceResult
                {
                    State = scriptsResult
                };
            }

            return new HandleCatalogsFromInstanceResult
            {
                State = HandleCatalogsFromInstanceResult.ResultState.Ok
            };
        }

        /// <summary>
        /// Extracts the first file entry of the instance's catalog archive into a new image. This
        /// happens only if the entry's CRC is unknown, the disk has room and its structure version
        /// is the required one. Returns only Ok or LowDiskSpace: failures are logged, and a broken
        /// archive is marked processed so it is not tried again.
        /// </summary>
        private async Task<HandleCatalogsFromInstanceResult.ResultState> HandleImageFromInstance(string instanceDirectory)
        {
            if (_imagesReloadRequired)
                ReloadImages();

            // Example: env "prod" looks for catalogs.prod.zip, while "test" or any other value
            // looks for catalogs.dev.zip.
            var expectedArchiveName = _envName == "prod"
                                          ? "catalogs.prod.zip"
                                          : "catalogs.dev.zip";
            var archiveFullPath = Path.Combine(instanceDirectory, expectedArchiveName);

            // Declared outside the try so the catch can stamp the archive and remove a partial
            // file, and the finally can dispose both objects.
            IReader reader = default;
            FileStream fileInput = null;
            string? tempFilePath = null;
            try
            {
                // A missing archive means there is nothing to do, not an error.
                if (!File.Exists(archiveFullPath))
                    return HandleCatalogsFromInstanceResult.ResultState.Ok;

                fileInput = new FileStream(archiveFullPath, FileMode.Open);
                // LeaveStreamOpen stops the reader from closing fileInput; the finally disposes
                // the stream itself after the reader.
                reader = ReaderFactory.Open(fileInput, new ReaderOptions { LeaveStreamOpen = true });
                // Every path through the body for a file entry returns or breaks, so only the
                // first file entry is ever handled. Directory entries are passed over.
                while (reader.MoveToNextEntry())
                {
                    if (!reader.Entry.IsDirectory)
                    {
                        // Compares the entry's CRC with every CRC in the metadata folder, covering
                        // both integrity stamps and processed-archive stamps. A match means this
                        // content was seen already. The metadata is read from disk on each call,
                        // not taken from the cache.
                        foreach (var item in LoadMetadata(_catalogsDirectory).Values)
                        {
                            if (item == reader.Entry.Crc)
                                return HandleCatalogsFromInstanceResult.ResultState.Ok;
                        }

                        var diskInfo = new DriveInfo(Path.GetPathRoot(_catalogsDirectory)!);
                        // Needs strictly more than twice the uncompressed size free on the
                        // catalogs drive; for example, a 300 MB entry needs over 600 MB.
                        if (diskInfo.AvailableFreeSpace <= reader.Entry.Size * 2)
                            return HandleCatalogsFromInstanceResult.ResultState.LowDiskSpace;

                        // Takes the structure version from the entry name; for example,
                        // catalogs.prod.7.db gives 7. If the name does not match, the group holds
                        // no digits, int.Parse throws, and the catch handles it like a broken
                        // archive.
                        var imageStructVersionRegex = Regex.Match(reader.Entry.Key, @"catalogs.(dev|prod).([0-9]+).db");

                        var databaseStructVersion = int.Parse(imageStructVersionRegex.Groups[2].ToString());

                        var reqStructVersion = _getRequiredStructVersionFunc();
                        // An unknown or different required version leaves the archive untouched
                        // and unstamped, so it is considered again on a later call.
                        if (!reqStructVersion.HasValue || reqStructVersion.Value != databaseStructVersion)
                            return HandleCatalogsFromInstanceResult.ResultState.Ok;

                        // Next sync number for the file name: 0 when no cached image has this
                        // structure version, otherwise the highest plus one. For example, cached
                        // sync versions 0, 1 and 2 for version 7 in prod give
                        // catalogs.prod.7.3.db.
                        var dbMaxVersion = -1;

                        var dbVersions = _images.Where(p => p.StructVersion == databaseStructVersion);
                        if (dbVersions.Any())
                            dbMaxVersion = dbVersions.Max(p => p.SyncVersion);

                        var tempFileName = $"catalogs.{_envName}.{databaseStructVersion}.{(dbMaxVersion == -1 ? 0 : (dbMaxVersion + 1))}.db";
                        // The image is written into temp first, so the main folder never holds a
                        // half-written file.
                        tempFilePath = Path.Combine(_catalogsDirectory, "temp", tempFileName);

                        using (var database = reader.OpenEntryStream())
                        {
                            using (var fileOutput = new FileStream(tempFilePath, FileMode.Create))
                            {
                                await database.CopyToAsync(fileOutput);
                            }
                        }

                        var catalogImage = new CatalogImageInfo(tempFilePath);

                        // A failed check deletes the copy and stamps the archive, so the same
                        // archive is not extracted again.
                        if (!IntegrityCheck(catalogImage))
                        {
                            _logMessageFunc($"Распакованная БД из архива '{expectedArchiveName}' не прошла проверку целостности. Файл будет удален.");

                            File.Delete(tempFilePath);
                            MarkArchiveAsProcessed(reader, expectedArchiveName);
                            return HandleCatalogsFromInstanceResult.ResultState.Ok;
                        }

                        // Any existing file with the target name in the main folder is replaced.
                        var newFileName = Path.Combine(_catalogsDirectory, tempFileName);
                        if (File.Exists(newFileName))
                            File.Delete(newFileName);
                        File.Move(tempFilePath, newFileName);
                        // Cleared once the file has moved, so the catch cannot delete the finished
                        // image.
                        tempFilePath = null;
                        // The new file enters the cache on the next reload, not here.
                        _imagesReloadRequired = true;
                        break;
                    }
                }

                return HandleCatalogsFromInstanceResult.ResultState.Ok;
            }
            catch (Exception ex)
            {
                // Any failure lands here: an unreadable archive, a bad entry name, or a copy or
                // move error. The partial temp file is removed when it exists, with deletion
                // errors ignored, and the archive is stamped as processed.
                _logExceptionFunc(new AggregateException($"Ошибка при обработке локального архива '{expectedArchiveName}'. Архив поврежден.", ex));

                if (tempFilePath != null && File.Exists(tempFilePath))
                {
                    try
                    {
                        File.Delete(tempFilePath);
                        _logMessageFunc($"Удален поврежденный файл БД: {Path.GetFileName(tempFilePath)}");
                    }
                    catch { }
                }

                // Does nothing when the reader was never created or has no current entry.
                MarkArchiveAsProcessed(reader, expectedArchiveName);
                return HandleCatalogsFromInstanceResult.ResultState.Ok;
            }
            finally
            {
                // Disposes the reader first, then the stream it was opened on.
                reader?.Dispose();
                fileInput?.Dispose();
            }
        }

        /// <summary>
        /// Applies catalogs.N.sql scripts from the instance folder to a copy of the newest image.
        /// The result is an image whose structure version is the highest script number applied.
        /// Failures are logged and reported as Ok; LowDiskSpace is the only other result.
        /// </summary>
        private HandleCatalogsFromInstanceResult.ResultState HandleScriptsFromInstance(string instanceDirectory)
        {
            if (_imagesReloadRequired)
                ReloadImages();

            try
            {
                // получение структурных скриптов из экземпляра
                var regex = new Regex("catalogs.([0-9]+).sql");
                // Example: catalogs.12.sql yields Number 12. The query is deferred, so it is
                // re-run over the same file array each time it is enumerated below.
                var catalogsScripts = Directory.GetFiles(instanceDirectory, "*.sql")
                                               .Where(p => regex.IsMatch(p))
                                               .Select(p => (FullPath: p, FileName: Path.GetFileName(p), Number: int.Parse(regex.Match(Path.GetFileName(p)).Groups[1].ToString())));

                if (!catalogsScripts.Any())
                    return HandleCatalogsFromInstanceResult.ResultState.Ok;

                // Without a required version, the scripts are left alone.
                var requiredStructVersion = _getRequiredStructVersionFunc();
                if (!requiredStructVersion.HasValue)
                    return HandleCatalogsFromInstanceResult.ResultState.Ok;

                // If some image already has the highest script number as its structure version,
                // these scripts were applied before.
                if (_images.Any(p => p.StructVersion == catalogsScripts.Max(p2 => p2.Number)))
                    return HandleCatalogsFromInstanceResult.ResultState.Ok;

                // Scripts build on the image with the highest structure version, breaking ties by
                // the newest sync version. With no images there is nothing to apply them to.
                var targetImage = _images.OrderByDescending(p => p.StructVersion)
                                         .ThenByDescending(p => p.SyncVersion)
                                         .FirstOrDefault();
                if (targetImage == null)
                    return HandleCatalogsFromInstanceResult.ResultState.Ok;

                var availableSpace = new DriveInfo(Path.GetPathRoot(_catalogsDirectory)!);
                var targetImageSize = new FileInfo(targetImage.FullName).Length;
                // More than twice the image size must be free; for example, a 200 MB image needs
                // over 400 MB.
                if (availableSpace.AvailableFreeSpace <= targetImageSize * 2)
                    return HandleCatalogsFromInstanceResult.ResultState.LowDiskSpace;

                // The copy keeps the source's file name inside temp, and a leftover copy from an
                // earlier run is removed first.
                var tmpImageCopy = Path.Combine(_tempDirectory, Path.GetFileName(targetImage.FullName));
                if (File.Exists(tmpImageCopy))
                    File.Delete(tmpImageCopy);
                File.Copy(targetImage.FullName, tmpImageCopy); // копирование

                // Tracks the structure version the copy reaches as scripts run.
                var newImageVersion = targetImage.StructVersion;
                try
                {
                    // подключение к новой копии
                    using (var dbConnection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={tmpImageCopy};Pooling=False"))
                    {
                        // Pooling=False ensures that disposing the connection releases the file
                        // before it is checked and moved.
                        dbConnection.Open();

                        // выполнение скриптов
                        using (var transaction = dbConnection.BeginTransaction())
                        {
                            try
                            {
                                // Scripts at or below the current version are skipped. Example:
                                // target version 3 with scripts 2, 3, 4 and 5 runs 4 and then 5,
                                // records each number in Maintain_InstalledScripts, and ends at
                                // version 5.
                                foreach (var script in catalogsScripts.OrderBy(p => p.Number))
                                {
                                    if (newImageVersion < script.Number)
                                    {
                                        newImageVersion = script.Number;

                                        // The script and its record share one transaction, so a
                                        // failure in any script rolls back all of them.
                                        dbConnection.Execute(File.ReadAllText(script.FullPath), transaction: transaction);
                                        dbConnection.Execute(
                                            "insert into Maintain_InstalledScripts (ID) values (@Id)",
                                            new
                                            {
                                                Id = script.Number
                                            },
                                            transaction: transaction);
                                    }
                                }
                                transaction.Commit();
                            }
                            catch
                            {
                                // Rethrown so the handler below deletes the working copy.
                                transaction.Rollback();
                                throw;
                            }
                        }
                    }

                    // проверка целостности (на случай если была локальная модификация)
                    // пока так, т.к. неясно кто будет доставлять скрипты и с какой частотой выходить новой версии
                    var newImage = new CatalogImageInfo(tmpImageCopy);
                    // The copy is moved only when at least one script ran and the check passed. It
                    // is named catalogs.{env}.{version}.0.db, starting the new structure version
                    // at sync 0.
                    if (newImageVersion > targetImage.StructVersion && IntegrityCheck(newImage))
                    {
                        // перемещение в основную директорию
                        var newImageResultFullPath = Path.Combine(_catalogsDirectory, $"catalogs.{_envName}.{newImageVersion}.0.db");
                        File.Move(tmpImageCopy, newImageResultFullPath);
                        _imagesReloadRequired = true;
                    }
                    else if (newImageVersion > targetImage.StructVersion)
                    {
                        // Goes to the catch below, which deletes the copy; the outer catch then
                        // logs the error.
                        throw new Exception($"Проверка целостности для обновленного образа БД {Path.GetFileName(tmpImageCopy)} не пройдена.");
                    }
                    // иначе наш релиз БД(которую считаем уже полностью корректной) был выше чем версия скрипта который мы узнали о команде разработки
                }
                catch (Exception)
                {
                    // Removes the working copy on any failure before rethrowing.
                    if (File.Exists(tmpImageCopy))
                        File.Delete(tmpImageCopy);
                    throw;
                }

                // When no script ran, neither branch above applies and the copy stays in temp
                // until ExecuteRetentionPolicy empties that folder.
                return HandleCatalogsFromInstanceResult.ResultState.Ok;
            }
            catch (Exception ex)
            {
                // Errors are logged rather than returned, so callers see Ok.
                _logExceptionFunc(ex);
                return HandleCatalogsFromInstanceResult.ResultState.Ok;
            }
        }

        /// <summary>
        /// Помечает архив как обработанный.
        /// </summary>
        public void MarkArchiveAsProcessed(IReader reader, string archiveName)
        {
            // A null reader, or no current entry because the failure came before the first entry,
            // leaves nothing to stamp.
            if (reader?.Entry == null)
                return;
            try
            {
                var crc = reader.Entry.Crc;
                // The stamp's hash part is CRC32Helper.CRC of the entry key, size and CRC joined
                // with underscores. The CRC part is the entry's own CRC, which
                // HandleImageFromInstance later compares against.
                var hash = CRC32Helper.CRC($"{reader.Entry.Key}_{reader.Entry.Size}_{crc}");

                var validationStampFullPath = Path.Combine(_catalogsDirectory, "metadata");
                Directory.CreateDirectory(validationStampFullPath);

                var stampFileName = $"{hash}_{crc}";
                // An empty file whose name carries all the data. It uses the hash_crc form of
                // integrity stamps, so LoadMetadata reads both kinds.
                File.Create(Path.Combine(validationStampFullPath, stampFileName)).Close();

                _logMessageFunc($"Архив '{archiveName}' с CRC {crc} помечен как обработанный.");
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the archive will be handled again on the next call.
                _logExceptionFunc(new AggregateException($"Не удалось пометить архив '{archiveName}' как обработанный.", ex));
            }
        }

        /// <summary>
        /// Выполнение политики хранения.
        /// Должна вызываться только когда каталоги не используются и гарантия
        /// отсутствия конкурирующих действий обговорена с вызывающим кодом.
        /// </summary>
        public void ExecuteRetentionPolicy()
        {
            // Empties temp, then keeps the oldest and newest passing sync versions of the two
            // highest structure versions. Every other image is deleted, including all images of
            // older structure versions. Reloads first so the decisions are based on the files now
            // on disk.
            if (_imagesReloadRequired)
                ReloadImages();

            // Removes leftover working copies; a file that cannot be deleted is logged and left in
            // place.
            var tempFiles = Directory.GetFiles(Path.Combine(_catalogsDirectory, "temp"));
            foreach (var file in tempFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    _logExceptionFunc(ex);
                }
            }

            // Example: structure versions 5, 5, 4 and 3 give 5 and 4, so every image of version 3
            // is deleted below.
            var imagesStructVersions = _images.OrderByDescending(p => p.StructVersion)
                                              .Select(p => p.StructVersion)
                                              .Distinct()
                                              .Take(RETENTION_POLICY_STRUCT_VERSIONS_COUNT);

            // Images are later matched against this list by FullName.
            var imagesToKeep = new List<CatalogImageInfo>();
            foreach (var structVersion in imagesStructVersions)
            {
                var currentStructVersionImages = _images.Where(p => p.StructVersion == structVersion)
                                                        .OrderBy(p => p.SyncVersion)
                                                        .ToList();

                // Example with sync versions 0 to 3, all passing: the first pass checks 0 and 3,
                // keeps both and stops. A single image is checked once and kept. With two images
                // where 0 fails and 1 passes, the first pass keeps 1 and moves from to 1. On the
                // second pass from equals to and the end already holds that image, so it is
                // neither checked nor added again, and the loop ends.
                var from = 0;
                var to = currentStructVersionImages.Count - 1;
                var toKeepFromFound = false;
                var toKeepToFound = false;

                // The search moves in from both ends, checking integrity at each step. It stops
                // once both ends have found an image that passes, or when the ends cross. If
                // nothing passes, this struct version keeps no image.
                do
                {
                    // поиск доступных для начала образов БД
                    if (!toKeepFromFound && !(toKeepToFound && from == to))
                    {
                        // The guard above skips the start once it has reached the image the end
                        // already kept.
                        var fromImageIntegrityCheckResult = IntegrityCheck(currentStructVersionImages[from]);
                        if (fromImageIntegrityCheckResult)
                        {
                            imagesToKeep.Add(currentStructVersionImages[from]);
                            toKeepFromFound = true;
                        }
                    }

                    // поиск доступных для конца образов БД
                    if (!toKeepToFound && from != to)
                    {
                        // The from != to condition stops a single remaining image from being
                        // checked and added twice.
                        var toImageIntegrityCheckResult = IntegrityCheck(currentStructVersionImages[to]);
                        if (toImageIntegrityCheckResult)
                        {
                            imagesToKeep.Add(currentStructVersionImages[to]);
                            toKeepToFound = true;
                        }
                    }

                    // Only an end that has not yet found a passing image moves inward; a found end
                    // stays put.
                    if (!toKeepFromFound) from++;
                    if (!toKeepToFound) to--;
                }
                while (from <= to && (!toKeepFromFound || !toKeepToFound));
            }

            // A deletion failure is logged and the file remains on disk, although it is dropped
            // from the cache.
            foreach (var image in _images.Where(p => !imagesToKeep.Any(p2 => p2.FullName == p.FullName)))
            {
                try
                {
                    _logMessageFunc($"Удаляется образ БД {Path.GetFileName(image.FullName)}");
                    File.Delete(image.FullName);
                }
                catch (Exception ex)
                {
                    _logExceptionFunc(new AggregateException($"Произошла ошибка при удалении образа БД {Path.GetFileName(image.FullName)}", ex));
                }
            }

            // The cache is set to the kept images, but the flag still forces a reload on the next
            // entry point, which picks up any file that failed to delete.
            _images = imagesToKeep.ToList();
            _imagesReloadRequired = true;
        }

        /// <summary>
        /// Выполняет проверку целостности образа БД.
        /// </summary>
        /// <param name="image">Образ БД.</param>
        /// <returns>True, если образ проходит проверку целостности, иначе false.</returns>
        private bool IntegrityCheck(CatalogImageInfo image)
        {
            // A stamp found at load time short-circuits the check. This method does not set the
            // flag on the object it receives, so a fresh pass takes effect only through the stamp
            // file after the next reload.
            if (image.IsIntegrityCheckCompleted)
                return true;

            try
            {
                // Read-only and unpooled, so the file is neither changed nor kept open.
                using var dbConnection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={image.FullName}; Pooling=False; Mode=ReadOnly;");
                dbConnection.Open();
                using var command = dbConnection.CreateCommand();
                command.CommandText = "PRAGMA integrity_check;";
                // integrity_check returns a single row "ok" for a sound database; otherwise its
                // first row describes a problem, which is logged.
                var result = command.ExecuteScalar()?.ToString();

                if (result?.ToLower() != "ok")
                {
                    _logMessageFunc($"Результат проверки целостности образа БД {Path.GetFileName(image.FullName)} - {result}");
                    return false;
                }

                try
                {
                    // Records the pass as a stamp named by the image hash and the file CRC. An
                    // IOException, for example from another application instance writing the same
                    // stamp, is ignored and the check still counts as passed.
                    File.Create(Path.Combine(_catalogsDirectory, "metadata", $"{image.Hash}_{CRC32Helper.FileCRC(image.FullName)}")).Close();
                }
                catch (IOException) // может быть конкуренция с другими экземплярами приложения
                {
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors when opening or querying, such as a file that is not a database, count as
                // a failed check.
                _logExceptionFunc(new AggregateException($"Произошла ошибка при выполнении проверки целостности образа БД {Path.GetFileName(image.FullName)}", ex));
                return false;
            }
        }

        /// <summary>
        /// Получение используемого образа БД.
        /// </summary>
        public CatalogImageInfo GetImageToUse()
        {
            if (_imagesReloadRequired)
                ReloadImages();

            var ver = _getRequiredStructVersionFunc();
            // Returns null when the required structure version is unknown.
            if (!ver.HasValue)
                return null;

            // Picks the highest sync version among images of the required structure version, or
            // null when there are none.
            var suitableImagesInFolder =
                _images.Where(p => p.StructVersion == ver && p.EnvName == _envName)
                       .OrderByDescending(p => p.SyncVersion);

            var imageToUse = suitableImagesInFolder.FirstOrDefault();
            return imageToUse;
        }

        /// <summary>
        /// Asks the synchronizer to download an image of the required version, passing null when
        /// the version is unknown, into the catalogs folder.
        /// </summary>
        public async Task<CatalogsDownloadImageResult> DownloadImage()
        {
            var ver = _getRequiredStructVersionFunc();
            var imgDownloadResult = await _synchronizer.DownloadDatabaseImage(new SQLiteImageRequest
            {
                Version = ver,
                Directory = _catalogsDirectory
            });

            // Each failure is logged. The three listed failure states map to their own result
            // states; any other state leaves State at Ok with no Image set.
            if (!imgDownloadResult.IsSucceed)
            {
                _logExceptionFunc(new InvalidOperationException($"Ошибка при скачивании образа БД - {imgDownloadResult.ErrorMessage}"));

                var resultState = CatalogsDownloadImageResult.ResultState.Ok;
                switch (imgDownloadResult.State)
                {
                    case SQLiteImageResponse.ResponseState.ErrorNoInternet:
                        resultState = CatalogsDownloadImageResult.ResultState.NoInternetAccess;
                        break;
                    case SQLiteImageResponse.ResponseState.ErrorLowDiskSpace:
                        resultState = CatalogsDownloadImageResult.ResultState.LowDiskSpace;
                        break;
                    case SQLiteImageResponse.ResponseState.ErrorUnexpected:
                        resultState = CatalogsDownloadImageResult.ResultState.UnexpectedError;
                        break;
                }

                return new CatalogsDownloadImageResult
                {
                    State = resultState
                };
            }

            // When no version was required, the downloaded image's version becomes the required
            // one, so later calls target it.
            if (!ver.HasValue)
                _setRequiredStrcutVersionFunc(imgDownloadResult.Version);

            // The new file is not added to the cache here; the next reload picks it up.
            _imagesReloadRequired = true;
            return new CatalogsDownloadImageResult
            {
                Image = new CatalogImageInfo(imgDownloadResult.FilePath)
            };
        }

        /// <summary>
        /// Instance form: passes a callback that sets _imagesReloadRequired when a new image is
        /// created, and turns any exception into UnexpectedError.
        /// </summary>
        public async Task<CatalogsSynchronizationImageResult> SynchronizeImage(CatalogImageInfo image)
        {
            try
            {
                var syncResult = await SynchronizeImageInternal(image,
                                                                _synchronizer,
                                                                _catalogsDirectory,
                                                                _envName,
                                                                (ex) => { _logExceptionFunc(ex); },
                                                                (msg) => { _logMessageFunc(msg); },
                                                                () => { _imagesReloadRequired = true; });

                return syncResult;
            }
            catch (Exception ex)
            {
                _logExceptionFunc(ex);
                return new CatalogsSynchronizationImageResult(image)
                {
                    State = CatalogsSynchronizationImageResult.ResultState.UnexpectedError
                };
            }
        }

        /// <summary>
        /// Синхронизирует <paramref name="catalogsImageFullPath"/> до текущей версии,
        /// создавая новый образ в <paramref name="catalogsDirectory"/>.
        /// </summary>
        public static async Task<CatalogsSynchronizationImageResult> SynchronizeImage(string catalogsImageFullPath,
                                                                                      string catalogsDirectory,
                                                                                      string envName,
                                                                                      Action<Exception> logExceptionFunc,
                                                                                      Action<string> logMessageFunc)
        {
            // Static form for use without an instance: its synchronizer lives only for this call,
            // no cache is involved, and exceptions reach the caller.
            var image = new CatalogImageInfo(catalogsImageFullPath);

            using var synchronizer = new SQLiteSynchronizer(SqliteSyncOptions);
            var syncResult = await SynchronizeImageInternal(image,
                                                            synchronizer,
                                                            catalogsDirectory,
                                                            envName,
                                                            logExceptionFunc,
                                                            logMessageFunc,
                                                            null);

            return syncResult;
        }

        /// <summary>
        /// Новый образ в результирующей директории 
        /// </summary>
        private static async Task<CatalogsSynchronizationImageResult> SynchronizeImageInternal(CatalogImageInfo image,
                                                                                               SQLiteSynchronizer synchronizer,
                                                                                               string catalogsDirectory,
                                                                                               string envName,
                                                                                               Action<Exception> logExceptionFunc,
                                                                                               Action<string> logMessageFunc,
                                                                                               Action setImagesReloadRequired)
        {
            // Creates temp here because the static path has no constructor to do it. Free space on
            // the source image's drive must exceed 1.5 times the image size; for example, 400 MB
            // needs over 600 MB.
            EnsureDirectories(catalogsDirectory);

            // 1.5x место для журналов
            var availableSpace = new DriveInfo(Path.GetPathRoot(image.FullName));
            var synchronizationImageSize = new FileInfo(image.FullName).Length;
            if (availableSpace.AvailableFreeSpace <= synchronizationImageSize * SQLITE_JOURNAL_SIZE_MULTIPLIER)
            {
                return new CatalogsSynchronizationImageResult(image)
                {
                    State = CatalogsSynchronizationImageResult.ResultState.LowDiskSpace
                };
            }

            // получение списка необходимых скриптов
            var batchResult = await synchronizer.BuildSynchronizationBatch(new SQLiteBatchRequest
            {
                ConnectionString = $"Data Source={image.FullName}; Pooling=False; Mode=ReadOnly;"
            });

            // Only BatchDefinition produces a new image; the other listed states map straight to a
            // result for the unchanged image.
            switch (batchResult.State)
            {
                case PreflightBatchResponse.ResponseState.InternalUnexpectedError:
                    logExceptionFunc(new InvalidOperationException($"Ошибка при построении скриптов для синхронизации: {batchResult.ErrorMessage}"));
                    return new CatalogsSynchronizationImageResult(image)
                    {
                        State = CatalogsSynchronizationImageResult.ResultState.UnexpectedError
                    };

                case PreflightBatchResponse.ResponseState.ErrorNoInternet:
                    return new CatalogsSynchronizationImageResult(image)
                    {
                        State = CatalogsSynchronizationImageResult.ResultState.NoInternetAccess
                    };

                // The image is already current, so the result is Ok with the same image.
                case PreflightBatchResponse.ResponseState.NoMergeRequired:
                    return new CatalogsSynchronizationImageResult(image)
                    {
                        State = CatalogsSynchronizationImageResult.ResultState.Ok
                    };

                case PreflightBatchResponse.ResponseState.SchemaMismatch:
                    return new CatalogsSynchronizationImageResult(image)
                    {
                        State = CatalogsSynchronizationImageResult.ResultState.SchemaMismatch
                    };

                case PreflightBatchResponse.ResponseState.BatchDefinition:
                    {
                        // The result name raises the sync version by one and uses envName; for
                        // example, catalogs.prod.5.2.db becomes catalogs.prod.5.3.db.
                        var tempImageFileName = $"catalogs.{envName}.{image.StructVersion}.{image.SyncVersion + 1}.db";
                        var resultImageTempFullPath = Path.Combine(catalogsDirectory, "temp", tempImageFileName);
                        // The File.Copy below does not overwrite, so a leftover temp file with
                        // that name makes it throw.
                        var resultImageFullPath = Path.Combine(catalogsDirectory, tempImageFileName);

                        // 1. копирование образа во временную папку. Работаем со ссылкой на 1 образа
                        File.Copy(image.FullName, resultImageTempFullPath);

                        // 3. выполнение скриптов синхронизации
                        var syncExecutionResult = await synchronizer.ExecuteSynchronizationBatch(new SQLiteExecutionBatchRequest
                        {
                            BatchDefinition = batchResult.BatchDefinition,
                            ConnectionString = $"Data Source={resultImageTempFullPath}; Pooling=False;"
                        });

                        GC.Collect(); // игнорирование того, что соедиения могут оставаться в пуле, после использования - необходимо для освобождения файла sqlite, который используется
                        // On success the reload flag is set and the copy then moves into the main
                        // folder. On failure the copy is deleted and the original image is
                        // returned with UnexpectedError.
                        if (syncExecutionResult.IsSucceed)
                        {
                            setImagesReloadRequired?.Invoke();
                            File.Move(resultImageTempFullPath, resultImageFullPath);
                        }
                        else
                        {
                            File.Delete(resultImageTempFullPath);
                            logExceptionFunc(new InvalidOperationException($"Ошибка при выполнении скриптов для синхронизации: {batchResult.ErrorMessage}"));
                            return new CatalogsSynchronizationImageResult(image)
                            {
                                State = CatalogsSynchronizationImageResult.ResultState.UnexpectedError
                            };
                        }

                        // The result carries the new image and the catalog info returned with the
                        // batch.
                        var syncedImage = new CatalogImageInfo(resultImageFullPath);
                        return new CatalogsSynchronizationImageResult(syncedImage)
                        {
                            State = CatalogsSynchronizationImageResult.ResultState.Ok,
                            CatalogsInfo = batchResult.Catalogs
                        };
                    }

                // Any state not listed above throws instead of being mapped.
                default:
                    throw new InvalidOperationException($"Непредвиденный результат синхронизации - {(int)batchResult.State}");
            }
        }

        /// <summary>
        /// Обработка пришедшего образа БД из файла на диске.
        /// </summary>
        /// <param name="fileName">Полное имя файла c архивом.</param>
        public static async Task<HandleFromFileResult> HandleFromFile(string fileName,
                                                                      string catalogsDirectory,
                                                                      string envName,
                                                                      Func<int?> getRequiredStructVersionFunc,
                                                                      Action<Exception> logExceptionFunc)
        {
            // Extracts the first file entry of an archive straight into the catalogs folder, with
            // no temp copy or integrity check, after checking its name, structure version and free
            // space. Every exception is logged and becomes UnexpectedError.
            try
            {
                using (var fileInput = new FileStream(fileName, FileMode.Open))
                {
                    using IReader reader = ReaderFactory.Open(fileInput, new ReaderOptions { LeaveStreamOpen = true });
                    // Only the first file entry is handled, because each path for it returns or
                    // breaks. An archive without file entries returns Ok and writes nothing.
                    while (reader.MoveToNextEntry())
                    {
                        if (!reader.Entry.IsDirectory)
                        {
                            // Example: catalogs.dev.4.db gives environment dev and structure
                            // version 4.
                            var imageStructVersionRegex = Regex.Match(reader.Entry.Key, @"catalogs.(dev|prod).([0-9]+).db");

                            if (!imageStructVersionRegex.Success) // конвенция имени для дб
                            {
                                logExceptionFunc(new InvalidOperationException($"Полученный с сервера сжатый образ БД содержит файл с именем, не соответствующим конвенции именования: {reader.Entry.Key}"));
                                return new HandleFromFileResult
                                {
                                    State = HandleFromFileResult.ResultState.UnexpectedFileInput
                                };
                            }

                            var imageStructVersion = int.Parse(imageStructVersionRegex.Groups[2].ToString());

                            // проверка версии структуры образа
                            var ver = getRequiredStructVersionFunc();
                            // Unlike the instance archive path, a mismatch here is reported to the
                            // caller as SchemaMismatch.
                            if (!ver.HasValue || ver.Value != imageStructVersion)
                            {
                                return new HandleFromFileResult
                                {
                                    State = HandleFromFileResult.ResultState.SchemaMismatch,
                                };
                            }

                            // проверка места на диске
                            var availableSpace = new DriveInfo(Path.GetPathRoot(catalogsDirectory));
                            // Same rule as for instance archives: free space must exceed twice the
                            // uncompressed size.
                            if (availableSpace.AvailableFreeSpace <= reader.Entry.Size * 2)
                                return new HandleFromFileResult
                                {
                                    State = HandleFromFileResult.ResultState.LowDiskSpace
                                };

                            // Reads the folder afresh, since this static method has no cache.
                            var catalogImages = LoadImages(catalogsDirectory, envName, logExceptionFunc);

                            // получение max версии для имени результирующего образа
                            var maxDatabaseVersion = -1;
                            // Numbers as in HandleImageFromInstance: 0 for the first image of this
                            // structure version, otherwise the highest sync version plus one. The
                            // maximum comes from images of envName, while the output name takes
                            // its environment from the entry name.
                            var imageStructVersions = catalogImages.Where(p => p.StructVersion == imageStructVersion);
                            if (imageStructVersions.Any())
                                maxDatabaseVersion = imageStructVersions.Max(p => p.SyncVersion);

                            var outputFilePath = Path.Combine(
                                        catalogsDirectory,
                                        $"catalogs.{imageStructVersionRegex.Groups[1]}.{imageStructVersion}.{(maxDatabaseVersion == -1 ? 0 : (maxDatabaseVersion + 1))}.db");
                            try
                            {
                                using (var database = reader.OpenEntryStream())
                                {
                                    using (var fileOutput = new FileStream(outputFilePath, FileMode.Create))
                                    {
                                        await database.CopyToAsync(fileOutput);
                                    }
                                }
                            }
                            catch
                            {
                                // Removes a partly written output before the error goes to the
                                // outer handler.
                                if (File.Exists(outputFilePath))
                                    File.Delete(outputFilePath);
                                throw;
                            }
                            break;
                        }
                    }

                    return new HandleFromFileResult
                    {
                        State = HandleFromFileResult.ResultState.Ok
                    };
                }
            }
            catch (Exception ex)
            {
                logExceptionFunc(ex);
                return new HandleFromFileResult
                {
                    State = HandleFromFileResult.ResultState.UnexpectedError
                };
            }
        }

        /// <summary>
        /// Гарантированно создает системные папки.
        /// </summary>
        private static void EnsureDirectories(string catalogsDirectory)
        {
            // Creates temp and metadata under the catalogs folder; CreateDirectory also creates
            // the catalogs folder itself when it is missing.
            var tempDirectory = Path.Combine(catalogsDirectory, "temp");
            if (!Directory.Exists(tempDirectory))
            {
                Directory.CreateDirectory(tempDirectory);
            }

            var metadataDirectory = Path.Combine(catalogsDirectory, "metadata");
            if (!Directory.Exists(metadataDirectory))
            {
                Directory.CreateDirectory(metadataDirectory);
            }
        }

        #region IDDisposable implementation

        /// <summary>
        /// Set after the first Dispose so that later calls do nothing.
        /// </summary>
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: the synchronizer is released only when called from Dispose,
        /// and this class declares no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                // Dispose поля
                _synchronizer.Dispose();
            }
            _disposed = true;
        }

        #endregion
    }
}
