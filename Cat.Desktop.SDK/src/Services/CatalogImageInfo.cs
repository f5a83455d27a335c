/*
 * Parses a catalog database file name of the form catalogs.<env>.<struct>.<sync>.db into an
 * environment name and two version numbers. It also derives Hash from the file's full path, UTC
 * creation time and length. Any failure while parsing or hashing is rethrown as an
 * AggregateException that names the offending file.
 */
using Cat.Desktop.SDK.Helpers;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Cat.Desktop.SDK.Services
{
    public class CatalogImageInfo
    {
        public string FullName { get; set; }

        public string EnvName { get; set; }

        public int StructVersion { get; set; }

        public int SyncVersion { get; set; }

        public long Hash { get; set; }

        public long Crc { get; set; }

        public bool IsIntegrityCheckCompleted { get; set; }

        public CatalogImageInfo(string fullPath)
        {
            try
            {
                // On a name that does not match, the groups are empty strings, so int.Parse throws
                // and the catch below reports the name. For example, catalogs.prod.3.17.db gives
                // EnvName prod, StructVersion 3 and SyncVersion 17.
                var catalogInfo = Regex.Match
                    (
                        Path.GetFileName(fullPath),
                        @"catalogs.(dev|prod).([0-9]+).([0-9]+).db"
                    );

                // Полный путь к файлу
                this.FullName = fullPath;

                // Имя окружения
                this.EnvName = catalogInfo.Groups[1].ToString();

                // Версия структуры БД
                this.StructVersion = int.Parse(catalogInfo.Groups[2].ToString());

                // Версия синхронизатора БД
                this.SyncVersion = int.Parse(catalogInfo.Groups[3].ToString());

                // Полный CRC имени файла
                var fileInf = new FileInfo(fullPath);

                // The hash input changes when the file is moved, recreated or resized, so Hash
                // tells apart copies of a file rather than its contents. FileInfo.Length throws
                // for a file that does not exist, which also ends up in the catch.
                this.Hash = CRC32Helper.CRC
                    (
                        string.Format("{0}_{1:dd.MM.yyyy HH:mm:ss}_{2}", fileInf.FullName, fileInf.CreationTimeUtc, fileInf.Length)
                    );
            }
            catch (Exception ex)
            {
                // The message holds only the file name, or the word null, and the cause is kept as
                // the inner exception.
                throw new AggregateException
                    (
                        $"Заданное имя файла ({(fullPath == null ? "null" : Path.GetFileName(fullPath))}) не соответствует формату именования справочной БД",
                        ex
                    );
            }
        }
    }
}
