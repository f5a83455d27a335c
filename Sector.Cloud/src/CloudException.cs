/*
 * An exception whose only constructor takes a message and passes it to the base Exception.
 */
using System;

namespace Sector.Cloud
{
    public class CloudException : Exception
    {
        public CloudException(string message) : base(message)
        {

        }
    }
}
