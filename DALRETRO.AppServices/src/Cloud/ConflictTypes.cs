using System;

namespace DALRETRO.AppServices.Cloud
{
    /// <summary>
    /// Result of a call to the cloud store.
    /// </summary>
    public enum ResultCode
    {
        Ok,
        Error
    }

    /// <summary>
    /// Situations in which the local and the cloud copy of a document differ.
    /// </summary>
    public enum DocumentConflictType
    {
        /// <summary>A newer version was saved to the cloud from another workplace.</summary>
        CloudConflict,
        /// <summary>The document opened differs from its actual cloud version.</summary>
        DifferentVersionsOpening,
        /// <summary>A merged document collides with a cloud version when saved.</summary>
        MergeConflictSaving,
        /// <summary>The cloud holds a newer version of the document being opened.</summary>
        NewVersionExist,
        /// <summary>The document opened from the cloud has a newer version meanwhile.</summary>
        OpenFromCloudAndNewVersionExist,
        /// <summary>The cloud holds another document with the same registry number.</summary>
        SaveWithDiffrentNumber
    }

    /// <summary>
    /// What the user chose in a conflict.
    /// </summary>
    public enum ConflictResultType
    {
        Unknown,
        Cancel,
        /// <summary>Save the local document as a copy under other numbers.</summary>
        CopySaveVariant,
        /// <summary>Take the cloud version.</summary>
        GetCloudVariant,
        /// <summary>Keep the local version.</summary>
        GetLocalVariant,
        /// <summary>Write the local version over the cloud one.</summary>
        RewriteCloudVariant,
        /// <summary>Open the cloud version.</summary>
        Cloud,
        /// <summary>First choice of the conflict window: take the cloud version.</summary>
        Event1,
        /// <summary>Second choice of the conflict window: keep the local version.</summary>
        Event2
    }

    /// <summary>
    /// The user's answer to a conflict with what was entered for a copy.
    /// </summary>
    public class ConflictResult
    {
        public ConflictResultType ConflictResultType { get; set; }

        public string GtdRegistryNumber1 { get; set; }

        public DateTime? GtdRegistryNumber2 { get; set; }

        public string GtdRegistryNumber3 { get; set; }

        public string CorrectionNumber { get; set; }

        public string DeleveryNumber { get; set; }

        public DateTime DeleveryDate { get; set; }

        public string InvoiceNumber { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// Asks the user how to settle a conflict. The windows that implement it have a Resolve
    /// method for the kind of document they handle.
    /// </summary>
    public interface IConflictResolver
    {
    }

    /// <summary>
    /// Answer of a cloud call: the result, or the error the call ended with.
    /// </summary>
    public class CloudResponse<T>
    {
        public ResultCode ResultCode { get; set; }

        public T Result { get; set; }

        public string ErrorMessage { get; set; }
    }
}
