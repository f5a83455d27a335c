using System;
using Sector.Cloud;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// The error a cloud call ended with. A response error means the store answered with an
    /// error; otherwise the store could not be reached.
    /// </summary>
    public class CloudErrorInfo
    {
        public bool IsError { get; private set; }

        public bool IsResponseError { get; private set; }

        public string Message { get; private set; }

        public void Set(Exception exception)
        {
            IsError = true;
            IsResponseError = exception is CloudException;
            Message = exception.Message;
        }

        public void Clear()
        {
            IsError = false;
            IsResponseError = false;
            Message = null;
        }
    }
}
