/*
 * Delegate type for log callbacks that receive the sender and a string argument.
 */
namespace DALRETRO.Tests.Logger
{
    public delegate void EventLogHandler(object sender, string args);
}
