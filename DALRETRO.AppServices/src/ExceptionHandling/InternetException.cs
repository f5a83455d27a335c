using System;

namespace DALRETRO.ExceptionHandling
{
    /// <summary>
    /// A call to a remote service failed: there is no connection to the internet.
    /// </summary>
    public class InternetException : Exception
    {
        public InternetException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
