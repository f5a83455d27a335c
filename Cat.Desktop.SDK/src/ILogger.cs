/*
 * Logging contract for plain text, text tagged with a Verbosity, and exceptions; Verbosity values
 * rise from Silent (0) to Trace (5).
 */
using System;

namespace Cat.Desktop.SDK
{
    public interface ILogger
    {
        void LogText(string msg);
        void LogText(string msg, Verbosity verbosity);
        void LogException(Exception ex);
    }

    public enum Verbosity
    {
        Silent = 0,
        Result = 1,
        Error = 2,
        Warning = 3,
        Debug = 4,
        Trace = 5
    }
}
