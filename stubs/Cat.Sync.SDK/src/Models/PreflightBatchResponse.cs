// Stand-in for Cat.Sync.SDK.Models.PreflightBatchResponse of the catalog maker's Cat.Sync SDK (written from its callers).
namespace Cat.Sync.SDK.Models
{
    /// <summary>
    /// Outcome of asking the server what an image lacks.
    /// </summary>
    public class PreflightBatchResponse
    {
        public ResponseState State { get; set; }

        public string ErrorMessage { get; set; }

        public enum ResponseState
        {
            /// <summary>The batch could not be built (bad image, bad answer, server error).</summary>
            InternalUnexpectedError,

            /// <summary>The server could not be reached.</summary>
            ErrorNoInternet,

            /// <summary>The image is up to date.</summary>
            NoMergeRequired,

            /// <summary>The server holds another struct version than the image.</summary>
            SchemaMismatch,

            /// <summary>A batch of changes is ready to execute.</summary>
            BatchDefinition
        }
    }
}
