using System.Collections.Generic;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Problems gathered while a broker file is converted and loaded.
    /// </summary>
    public class FileImportResult
    {
        public FileImportResult()
        {
            Errors = new List<FileImportError>();
        }

        public string SourceFileName { get; set; }

        public List<FileImportError> Errors { get; private set; }

        public bool HasErrors => Errors.Count > 0;
    }
}
