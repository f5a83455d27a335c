/*
 * Declares what an update worker exposes: file counts by outcome, a connected-user count,
 * asynchronous start and cancel, and completion events.
 */
using System;

namespace UpdaterExtension
{
    public interface IUpdateWorker
    {
        int TotalFilesCount { get; }
        int CompleteFilesCount { get; }
        int UpdatesFailedCount { get; }
        int UpdatesCancelCount { get; }
        int GetConnectedUsers();
        void ExecuteAsync();
        void CancelAsync();
        //event
        event EventHandler UpdateComplete;
        event EventHandler UpdatePartComplete;
    }
}
