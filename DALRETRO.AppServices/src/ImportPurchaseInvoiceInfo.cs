using System;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// One line of the report of a batch import or merge: the file, the document it gave and
    /// whether it went through.
    /// </summary>
    public class ImportPurchaseInvoiceInfo
    {
        public string FileName { get; set; }

        public string RegNum { get; set; }

        public Guid? DocumentID { get; set; }

        public bool IsOK { get; set; }

        public string Message { get; set; }
    }
}
