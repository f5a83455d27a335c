namespace DALRETRO.AppServices.Cloud
{
    /// <summary>
    /// Outcome of saving a document locally and to the cloud.
    /// </summary>
    public class CloudSaveResult
    {
        /// <summary>The user cancelled the save in a conflict.</summary>
        public bool IsCancel { get; set; }

        /// <summary>The user chose to save the document as a copy.</summary>
        public bool IsCopy { get; set; }

        /// <summary>The document was saved locally but not to the cloud.</summary>
        public bool IsError { get; set; }

        public string Error { get; set; }
    }
}
