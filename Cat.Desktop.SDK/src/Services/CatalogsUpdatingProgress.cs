/*
 * Message reporting catalog update progress as a percentage, a text note and StructVersion, all
 * stored as given with no range check on the percentage.
 */
namespace Cat.Desktop.SDK.Services;

public class CatalogsUpdatingProgress : BaseMessage
{
    public int StructVersion { get; }
    public int PercentCompleted { get; }
    public string ProgressMessage { get; }

    public CatalogsUpdatingProgress(int percentCompleted, string progressMessage, int structVersion)
    {
        PercentCompleted = percentCompleted;
        ProgressMessage = progressMessage;
        StructVersion = structVersion;
    }
}
