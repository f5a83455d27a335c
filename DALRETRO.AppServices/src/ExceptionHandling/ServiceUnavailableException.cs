using System;

namespace DALRETRO.ExceptionHandling
{
    /// <summary>
    /// A call to a remote service failed: the remote service does not answer or refuses the request.
    /// </summary>
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
