/*
 * Contract for a catalog sync service. Maintain returns an optional failure type, and
 * IsCriticalAfterMaintain takes that same type to judge it. ShowNotification can carry such a type
 * and a list of catalog models. Progress, completion and pipe disconnection are reported through
 * events. Sync history can be read as a name-to-lines dictionary or cleared.
 */
using Cat.Desktop.SDK.Services;
using Cat.Sync.SQLite.SDK.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETRO {
    public interface ICatSyncService {
        event EventHandler<SyncStepChangedEventArgs> SyncStepChanged;
        event EventHandler<SyncCompletedEventArgs> SyncCompleted;
        event EventHandler<EventArgs> PipeDisconnected;

        Task<UpdateFailureType?> Maintain(bool skipRetentionPolicy);
        void Initialize();
        void Destroy();
        void StartBackgroundSyncTimer();
        void ShowNotification(UpdateFailureType? type = null, bool needPipeSend = false, List<SQLiteBatchResponse.CatalogModel> description = null);
        Dictionary<string, List<string>> GetSyncHistory();
        Dictionary<string, List<string>> GetSyncHistorySample();
        void ClearSyncHistory();
        Task<(bool InProcess, bool InProcessDifferentStructVersion)> IsExternalSyncRunning();
        void SetImage();
        bool IsCriticalAfterMaintain(UpdateFailureType? catSyncResult);
    }
}
