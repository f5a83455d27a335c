using System;
using System.IO;
using System.Text;

namespace DALRETRO.Infrastructure.Logger
{
    /// <summary>
    /// The program's text log: one UTF-8 file per day, named dd.MM.yyyy.log, in the folder
    /// FilePath. Entries are appended; other readers may open the file while it is written.
    /// </summary>
    public class FileLogger
    {
        private static readonly object sync = new object();
        private static FileLogger logger;

        /// <summary>
        /// The log folder with a trailing separator, so FilePath + "dd.MM.yyyy.log" is a day's
        /// file and FilePath alone opens the folder.
        /// </summary>
        public string FilePath { get; }

        private FileLogger(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// The one logger of the process, made on first use under
        /// %LocalAppData%\SectorData\DALRETRO\Logs.
        /// </summary>
        public static FileLogger GetLogger()
        {
            lock (sync)
            {
                if (logger == null)
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SectorData", "DALRETRO", "Logs");
                    logger = new FileLogger(folder + Path.DirectorySeparatorChar);
                }
                return logger;
            }
        }

        public void LogText(string text)
        {
            Write(text);
        }

        /// <summary>
        /// Writes the program version and the exception with its inner exceptions and stack.
        /// </summary>
        public void LogException(Exception exception, string version)
        {
            Write($"Версия {version}{Environment.NewLine}{exception}");
        }

        private void Write(string text)
        {
            lock (sync)
            {
                Directory.CreateDirectory(FilePath);
                var fileName = FilePath + string.Format("{0:dd.MM.yyyy}.log", DateTime.Now);
                using (var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    writer.WriteLine($"{DateTime.Now:HH:mm:ss} {text}");
                }
            }
        }
    }
}
