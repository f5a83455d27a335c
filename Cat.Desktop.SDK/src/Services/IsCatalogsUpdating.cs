/*
 * Groups a request/response pair for asking whether a catalog update is running: Request carries a
 * StructVersion, and Response carries the InProcess and InProcessDifferentStructVersion flags plus
 * an optional Message that defaults to null.
 */
namespace Cat.Desktop.SDK.Services;

public class IsCatalogsUpdating
{
    public class Request : BaseMessage
    {
        public int StructVersion { get; }

        public Request(int structVersion)
        {
            StructVersion = structVersion;
        }
    }

    public class Response : BaseMessage
    {
        public bool InProcess { get; }
        public bool InProcessDifferentStructVersion { get; }
        public string Message { get; }

        public Response(bool inProcess, bool inProcessDifferentStructVersion, string message = null)
        {
            InProcess = inProcess;
            InProcessDifferentStructVersion = inProcessDifferentStructVersion;
            Message = message;
        }
    }
}
