/*
 * Message reporting that a catalog update failed, carrying the failure kind and the StructVersion
 * it concerned.
 */
namespace Cat.Desktop.SDK.Services
{
    public class CatalogsUpdateFailed : BaseMessage
    {
        public int StructVersion { get; }
        public UpdateFailureType FailureType { get; }

        public CatalogsUpdateFailed(UpdateFailureType failureType, int structVersion)
        {
            FailureType = failureType;
            StructVersion = structVersion;
        }
    }
}
