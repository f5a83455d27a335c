// Stand-in for EntityFramework.Utilities (library not served by NuGet): its library-wide settings.
using System;

namespace EntityFramework.Utilities
{
    /// <summary>
    /// Library-wide settings of the batch operations.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Receives a line of text for each batch the operations send; null writes nothing.
        /// </summary>
        public static Action<string> Log { get; set; }
    }
}
