using DALRETRO.AppServices.Cloud;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// Outcome of saving a warehouse document locally and to the cloud.
    /// </summary>
    public class SaveDocumentResult
    {
        public SaveDocumentResult()
        {
            CloudError = new CloudErrorInfo();
            IsEqual = true;
            IsEqualMsg = string.Empty;
        }

        /// <summary>The user cancelled the save in a conflict.</summary>
        public bool IsCancel { get; set; }

        public CloudErrorInfo CloudError { get; private set; }

        /// <summary>How the conflict with the cloud was settled, if there was one.</summary>
        public ConflictResultType ConflictResultType { get; set; }

        /// <summary>The document read back after the save matches the one saved.</summary>
        public bool IsEqual { get; set; }

        /// <summary>Why the saved document does not match.</summary>
        public string IsEqualMsg { get; set; }

        /// <summary>The document as saved; the cloud version when the user took it.</summary>
        public Document Document { get; set; }
    }
}
