using System;

namespace DALRETRO.ExceptionHandling
{
    /// <summary>
    /// A call to a remote service failed: the remote service did not answer in time.
    /// </summary>
    public class ServiceTimeoutException : Exception
    {
        public ServiceTimeoutException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
