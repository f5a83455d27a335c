// Stand-in for Cat.Sync.SDK.SynchronizerOptions of the catalog maker's Cat.Sync SDK (written from its callers).
using System;

namespace Cat.Sync.SDK
{
    /// <summary>
    /// Settings shared by every synchronizer: the catalogs server and the loggers.
    /// </summary>
    public class SynchronizerOptions
    {
        /// <summary>
        /// Base address of the catalogs server, e.g. "http://127.0.0.1:5000".
        /// </summary>
        public string ServerBaseUri { get; set; }

        public InfrastructureOptions Infrastructure { get; set; } = new InfrastructureOptions();

        public class InfrastructureOptions
        {
            public Action<Exception> ExceptionLogger { get; set; }

            public Action<string> MessageLogger { get; set; }
        }
    }
}
