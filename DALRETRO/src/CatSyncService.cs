/*
 * Coordinates catalog synchronization through one shared instance that runs the startup
 * maintenance pipeline, a background image sync every two hours, and a message exchange with a
 * peer process over PipeCommunicationService. Maintain drives a CatalogsService through local
 * lookup, optional retention, download and synchronization. It reports each stage locally through
 * SyncStepChanged and mirrors it as a pipe message, and it reports failures through SyncCompleted
 * plus a pipe message. Timer ticks and incoming pipe messages are moved onto the WPF dispatcher
 * before they read or change session state or show UI. Catalog history from each successful
 * background sync is kept in a locked list and merged on request; Initialize hooks the pipe
 * handlers and Destroy unhooks them and disposes the timer.
 */
using Cat.Desktop.SDK.Services;
using Cat.Sync.SDK;
using Cat.Sync.SQLite.SDK;
using DALRETRO.AppServices;
using DALRETRO.Common;
using DALRETRO.Info;
using DALRETRO.Infrastructure.Logger;
using DALRETRO.Notifications;
using ToastNotifications.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Callers reach the single instance through Ref, since the constructor is only called by the
    /// lazy initializer below.
    /// </summary>
    public class CatSyncService : ICatSyncService
    {
        public static ICatSyncService Ref() => _lazyInstance.Value;

        /// <summary>
        /// ExecutionAndPublication lets only one thread run the factory, so concurrent first calls
        /// to Ref still share one instance.
        /// </summary>
        private static readonly Lazy<CatSyncService> _lazyInstance = new Lazy<CatSyncService>(() => new CatSyncService(), LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Each entry holds one sync's result, mapping catalog name to that catalog's history
        /// descriptions; every read and write goes through _syncHistoryLock.
        /// </summary>
        private readonly List<Dictionary<string, List<string>>> _syncHistory = new List<Dictionary<string, List<string>>>();
        private readonly object _syncHistoryLock = new object();
        /// <summary>
        /// Created by StartBackgroundSyncTimer and disposed and cleared in Destroy.
        /// </summary>
        private Timer _syncTimer;

        public event EventHandler<SyncStepChangedEventArgs> SyncStepChanged;
        public event EventHandler<SyncCompletedEventArgs> SyncCompleted;
        public event EventHandler<EventArgs> PipeDisconnected;

        public void Initialize()
        {
            // Destroy passes the same two handlers to Stop, so the two calls are meant to be
            // paired.
            PipeCommunicationService.Initialize(OnPipeMessageReceived, OnPipeDisconnected);
        }

        private void OnSyncStepChanged(int progress, string step) => SyncStepChanged?.Invoke(this, new SyncStepChangedEventArgs(progress, step));
        private void OnSyncCompleted(UpdateFailureType? type = null) => SyncCompleted?.Invoke(this, new SyncCompletedEventArgs(type));
        private void OnPipeDisconnected() => PipeDisconnected?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Because this is async void, exceptions after an await are not returned to the pipe
        /// service but go to the current synchronization context. Status requests are answered
        /// first, before any UI checks, so the peer gets a reply even when no Application exists
        /// yet or the login window is showing.
        /// </summary>
        private async void OnPipeMessageReceived(MessageWrapper wrapper)
        {
            switch (wrapper?.Message)
            {
                case IsCatalogsUpdating.Request r:
                    // Example: with a local struct version of 5 and an update running, a request
                    // for 5 yields (true, false), a request for 4 yields (false, true), and with
                    // no update running both flags are false.
                    await PipeCommunicationService.Send(new MessageWrapper
                    {
                        IsResponse = true,
                        CorrelationId = wrapper.CorrelationId,
                        Message = new IsCatalogsUpdating.Response(
                            inProcess: Context.GetSqliteDbStructVersion() == r.StructVersion && Context.SessionManager.IsCatalogsUpdating,
                            inProcessDifferentStructVersion: Context.GetSqliteDbStructVersion() != r.StructVersion && Context.SessionManager.IsCatalogsUpdating
                        )
                    });
                    // Returning here keeps the request from reaching the UI-side switch below.
                    return;
            }
            
            // Если UI-поток ещё не готов — ничего не делаем
            if (Application.Current == null)
            {
                return;
            }

            // Если мы не в UI-потоке, то перевызываем текущий метод в UI-потоке
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // The re-entered call passes the first switch again harmlessly, because requests
                // have already returned above; InvokeAsync completes once the synchronous part of
                // that call has run.
                await Application.Current.Dispatcher.InvokeAsync(() => OnPipeMessageReceived(wrapper));
                return;
            }

            // While the login window is the main window, sync messages are dropped, not queued for
            // later.
            if (Application.Current.MainWindow is LoginWindow)
            {
                return;
            }
            
            switch (wrapper?.Message)
            {
                case BackgroundSynchronizationSucceed b:
                    // A success message is accepted only when its struct version equals the image
                    // version recorded in the session; otherwise it is ignored.
                    if (Context.SessionManager.CatalogsImageStructVersion == b.StructVersion)
                    {
                        lock (_syncHistoryLock)
                        {
                            _syncHistory.Add(b.CatalogsInfo.ToDictionary(k => k.Name, v => v.History.ConvertAll(x => x.Description)));
                        }
                        var notification = b.CatalogsInfo;
                        // needPipeSend is false so this side does not send its own
                        // BackgroundSynchronizationSucceed back over the pipe.
                        ShowNotification(needPipeSend: false, description: notification);
                        OnSyncCompleted();
                    }
                    break;
                case CatalogsUpdatingProgress p:
                    // Progress is matched against the SQLite db struct version, not the session
                    // image version used for success messages.
                    if (p.StructVersion == Context.GetSqliteDbStructVersion())
                    {
                       OnSyncStepChanged(p.PercentCompleted, p.ProgressMessage);
                    }
                    break;
                case CatalogsUpdateFailed f:
                    // A failure is forwarded only while this process's IsCatalogsUpdating flag is
                    // set, so stray failure messages outside a local update are ignored.
                    if (f.StructVersion == Context.GetSqliteDbStructVersion() && Context.SessionManager.IsCatalogsUpdating)
                    {
                        OnSyncCompleted(f.FailureType);
                    }
                    break;
                default:
                    break;
            }
        }
        
        public void Destroy()
        {
            PipeCommunicationService.Stop(OnPipeMessageReceived, OnPipeDisconnected);
            // Disposing the timer stops further Sync callbacks; nulling it lets a later
            // StartBackgroundSyncTimer create a fresh one.
            _syncTimer?.Dispose();
            _syncTimer = null;
        }

        public void ClearSyncHistory()
        {
            lock (_syncHistoryLock)
            {
                _syncHistory.Clear();
            }
        }

        public async Task<(bool InProcess, bool InProcessDifferentStructVersion)> IsExternalSyncRunning()
        {
            // A null response is treated as "not running", giving (false, false).
            var result = await PipeCommunicationService.SendAndWaitForResponse<IsCatalogsUpdating.Response>(new IsCatalogsUpdating.Request(Context.GetSqliteDbStructVersion()));
            return (result?.InProcess ?? false, result?.InProcessDifferentStructVersion ?? false);
        }

        public void StartBackgroundSyncTimer()
        {
            // The first tick comes two hours after start and then every two hours; the callback
            // runs on a thread-pool thread, so Sync marshals itself to the dispatcher.
            _syncTimer = new Timer(Sync, null, TimeSpan.FromHours(2), TimeSpan.FromHours(2));
        }

        /// <summary>
        /// Async void timer callback: it skips when a local update is running or the peer reports
        /// one for the same struct version, then syncs the recorded image, records history and
        /// notifies both the user and the peer.
        /// </summary>
        private async void Sync(object state)
        {
            // Если UI-поток ещё не готов — ничего не делаем
            if (Application.Current == null)
            {
                return;
            }
            
            // Если мы не в UI-потоке, то перевызываем текущий метод в UI-потоке
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                await Application.Current.Dispatcher.InvokeAsync(() => Sync(state));
                return;
            }
            
            // IsCatalogsUpdating is shared with Maintain callers and the pipe handler, so a tick
            // during startup maintenance does nothing.
            if (Context.SessionManager.IsCatalogsUpdating)
            {
                return;
            }
            
            try
            {
                // No reply from the peer counts as "not in process", so the sync goes ahead.
                if ((await PipeCommunicationService.SendAndWaitForResponse<IsCatalogsUpdating.Response>(new IsCatalogsUpdating.Request(Context.GetSqliteDbStructVersion())))?.InProcess ?? false)
                {
                    return;
                }
                
                // The flag is set only after both checks pass; the finally block below resets it
                // on every path out of the try.
                Context.SessionManager.IsCatalogsUpdating = true;

                // Uses the image path stored by Maintain or SetImage; Debug builds pass "dev",
                // every other build type "prod".
                var imageResult = await CatalogsContainer.SynchronizeImage(
                    Context.SessionManager.CatalogsImageFullPath, 
                    Context.GetCatalogsPath(), 
                    Context.GetBuildType() == BuildType.Debug ? "dev" : "prod", 
                    logException: ex =>
                    {
                        FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                    },
                    logMessage: msg =>
                    {
                        FileLogger.GetLogger().LogText(msg);
                    }
                    );

                // History and the notification are produced only when the image really changed;
                // needPipeSend true also tells the peer about the new catalogs.
                if (imageResult.HasUpdated)
                {
                    var historyDic = imageResult.CatalogsInfo.ToDictionary(k => k.Name, v => v.History.ConvertAll(x => x.Description));
                    lock (_syncHistoryLock)
                    {
                        _syncHistory.Add(historyDic);
                    }
                    var notification = imageResult.CatalogsInfo;
                    ShowNotification(needPipeSend: true, description: notification);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed because an exception escaping an async void
                // method would surface as an unhandled dispatcher exception.
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
            }
            finally
            {
                Context.SessionManager.IsCatalogsUpdating = false;
            }
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when nothing was recorded. Lists for the
        /// same catalog are concatenated in recording order: [{A:[x]}, {A:[y], B:[z]}] becomes
        /// {A:[x, y], B:[z]}. The result uses new lists, so callers cannot change the stored
        /// history through it.
        /// </summary>
        public Dictionary<string, List<string>> GetSyncHistory()
        {
            lock (_syncHistoryLock)
            {
                if (_syncHistory.Count == 0)
                {
                    return null;
                }
                var result = new Dictionary<string, List<string>>();
                foreach (var history in _syncHistory)
                {
                    foreach (var pair in history)
                    {
                        if (!result.ContainsKey(pair.Key))
                        {
                            result[pair.Key] = new List<string>();
                        }
                        result[pair.Key].AddRange(pair.Value);
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Returns a fixed, hard-coded two-category history that does not depend on _syncHistory.
        /// </summary>
        public Dictionary<string, List<string>> GetSyncHistorySample()
        {
            return new Dictionary<string, List<string>>
            {
                {
                    "Нетарифное регулирование",
                    new List<string>
                    {
                        "Приказом Министра промышленности и строительства РК от 4 декабря 2024 года № 410 введен запрет на вывоз с территории РК сроком на шесть месяцев отдельных видов лесоматериалов. Документ вступил в силу 12 декабря 2024 года."
                    }
                },
                {
                    "Тарифное регулирование",
                    new List<string>
                    {
                        "Решением Совета ЕЭК от 24 сентября 2024 года № 105 установлена ставка ввозной таможенной пошлины ЕТТ ЕАЭС в отношении отдельных видов двигателей внутреннего сгорания. Документ вступает в силу 23 декабря 2024 года.",
                        "Решением Коллегии ЕЭК от 19 ноября 2024 года № 128 продлено по 18 ноября 2029 года включительно действие антидемпинговой пошлины в отношении литых алюминиевых колесных дисков, происходящих из КНР. Документ вступает в силу 22 декабря 2024 года.",
                        "Решением Коллегии ЕЭК от 19 ноября 2024 года № 127 продлено по 1 сентября 2025 года включительно действие антидемпинговой пошлины в отношении оцинкованного проката, происходящего из КНР. Документ вступает в силу 5 января 2025 года."
                    }
                }
            };
        }
        
        private void ShowSyncStatusInActiveWindow(CatSyncNotification notification)
        {
            // Null-conditional access makes this a no-op when the ribbon window or its ribbon does
            // not exist.
            App.RibbonWindow?.Ribbon?.ShowCatSyncStatus();
        }

        /// <summary>
        /// A null type means success; any other value selects a failure title and text. A failure
        /// type not listed below leaves both strings empty.
        /// </summary>
        public async void ShowNotification(UpdateFailureType? type = null, bool needPipeSend = false, List<Cat.Sync.SQLite.SDK.Models.SQLiteBatchResponse.CatalogModel> description = null)
        {
            // Атрибуты для нотификаций
            var options = new MessageOptions
            {
                FreezeOnMouseEnter = true,
                UnfreezeOnMouseLeave = true,
                NotificationClickAction = (n) =>
                {
                    // The dialog is modal and centered on the ribbon window; the toast closes only
                    // after the dialog is dismissed.
                    new CatSyncWindow(type)
                    {
                        Owner = App.RibbonWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog();
                    // For success, the sync status is also shown in the ribbon after the dialog
                    // closes.
                    if (type == null)
                    {
                        ShowSyncStatusInActiveWindow(null);
                    }
                    n.Close();
                },
                ShowCloseButton = true,
                CloseClickAction = (n) =>
                {
                    // Closing the toast with its close button shows the ribbon status for success
                    // too, the same as clicking it.
                    if (type == null)
                    {
                        ShowSyncStatusInActiveWindow(null);
                    }
                    n.Close();
                }
            };
            
            // Заголовок нотификации
            var title = "";
            if (type == null)
            {
                title = "Синхронизация справочников";
            }
            else
                switch (type)
                {
                    case UpdateFailureType.NoInternetAccessNonCritical:
                        title = "Отсутствует интернет";
                        break;
                    case UpdateFailureType.LowDiskSpaceCritical:
                        title = "Недостаточно места";
                        break;
                    case UpdateFailureType.UnexpectedErrorCritical:
                        title = "Ошибка синхронизации";
                        break;
                    case UpdateFailureType.StructVersionMismatch:
                        title = "Синхронизация невозможна";
                        break;
                }
            
            // Текст нотификации
            var text = "";
            if (type == null)
            {
                text = "Справочники были обновлены. Пожалуйста, перезапустите программу, чтобы изменения вступили в силу.";
            }
            else
                switch (type)
                {
                    case UpdateFailureType.NoInternetAccessNonCritical:
                        text = "Проверьте ваше интернет-соединение, чтобы обновить справочники";
                        break;
                    case UpdateFailureType.LowDiskSpaceCritical:
                        text = "Загрузка актуальных справочников невозможна, освободите место на диске";
                        break;
                    case UpdateFailureType.UnexpectedErrorCritical:
                        text = "При синхронизации справочников произошла непредвиденная ошибка";
                        break;
                    case UpdateFailureType.StructVersionMismatch:
                        text = "Актуальные справочники недоступны, обновите версию программы";
                        break;
                }
            
            
            // Собственно, показ нотификации
            App.ShowNotification(new Notification(text, title, options));
            
            // Если нужно, шлём об этом сообщение клиентскому приложению
            if (needPipeSend)
            {
                // The message carries the session image struct version; a null description becomes
                // an empty list, so the peer always receives a list.
                await PipeCommunicationService.Send(new MessageWrapper
                {
                    Message = new BackgroundSynchronizationSucceed(Context.SessionManager.CatalogsImageStructVersion, description ?? new List<Cat.Sync.SQLite.SDK.Models.SQLiteBatchResponse.CatalogModel>())
                });
            }
        }

        /// <summary>
        /// Async void and called without await, so Maintain moves on before the pipe send finishes;
        /// the local event fires synchronously first.
        /// </summary>
        private async void SetMaintainStep(int progress, string step, int structVersion)
        {
            OnSyncStepChanged(progress, step);
            await PipeCommunicationService.Send(new CatalogsUpdatingProgress(progress, step, structVersion));
        }

        /// <summary>
        /// SyncCompleted is raised locally before the pipe send; returning the type lets callers
        /// write return await SetMaintainFailed(...).
        /// </summary>
        private async Task<UpdateFailureType> SetMaintainFailed(int structVersion, UpdateFailureType type)
        {
            OnSyncCompleted(type);
            await PipeCommunicationService.Send(new CatalogsUpdateFailed(type, structVersion));
            return type;
        }

        /// <summary>
        /// Returns null on success, otherwise the failure type that was also reported through
        /// SyncCompleted and the pipe. Progress runs 0, 20, 40, 60, 80, 100 percent, and the 20 and
        /// 60 steps are skipped when retention is skipped or a local image already exists.
        /// </summary>
        public async Task<UpdateFailureType?> Maintain(bool skipRetentionPolicy)
        {
            var structVersion = Context.GetSqliteDbStructVersion();
            var syncOptions = new SQLiteSynchronizerOptions
            {
                ServerBaseUri = Urls.CatApiUrl,
                Infrastructure = new SynchronizerOptions.InfrastructureOptions
                {
                    ExceptionLogger = ex => FileLogger.GetLogger().LogException(ex, Context.GetVersion()),
                    MessageLogger = msg => FileLogger.GetLogger().LogText(msg)
                }
            };
            // The static options are assigned before the service is constructed.
            CatalogsService.SqliteSyncOptions = syncOptions;
            using (var service = new CatalogsService(
                       Context.GetCatalogsPath(),
                       Context.GetBuildType() == BuildType.Debug ? "dev" : "prod",
                       () =>
                       {
                           // The stored struct version comes from DbProperties; a missing or empty
                           // value gives null, and a non-numeric one makes int.Parse throw.
                           var storedVersion = DbProperties.GetValue("SqliteDbStructVer");
                           if (!string.IsNullOrEmpty(storedVersion))
                           {
                               return int.Parse(storedVersion);
                           }
                           return null;
                       },
                       ver => DbProperties.SetValue("SqliteDbStructVer", ver.ToString()),
                       ex => FileLogger.GetLogger().LogException(ex, Context.GetVersion()),
                       msg => FileLogger.GetLogger().LogText(msg)))
            {
                // The struct version captured at the start tags every progress and failure message
                // of this run, even if the image version changes below.
                SetMaintainStep(0, "Поиск локальных данных...", structVersion);
                // Looks for catalogs shipped next to the running executable. Only LowDiskSpace stops
                // the pipeline here; other result states continue.
                var handleResult = await service.HandleCatalogsFromInstance(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                UpdateFailureType? handleUpdateFailure = null;
                if (handleResult.State == HandleCatalogsFromInstanceResult.ResultState.LowDiskSpace)
                {
                    handleUpdateFailure = UpdateFailureType.LowDiskSpaceCritical;
                }
                if (handleUpdateFailure != null)
                {
                    return await SetMaintainFailed(structVersion, handleUpdateFailure.Value);
                }

                // With skipRetentionPolicy true, progress goes straight from 0 to 40.
                if (!skipRetentionPolicy)
                {
                    SetMaintainStep(20, "Анализ справочников...", structVersion);
                    service.ExecuteRetentionPolicy();
                }

                SetMaintainStep(40, "Проверка актуальности...", structVersion);
                // A null image means no usable local image exists, which starts a download.
                var image = service.GetImageToUse();

                if (image == null)
                {
                    SetMaintainStep(60, "Загрузка актуальных данных...", structVersion);
                    var imageResult = await service.DownloadImage();

                    if (imageResult.State == CatalogsDownloadImageResult.ResultState.Ok)
                    {
                        image = imageResult.Image;
                    }
                    else
                    {
                        UpdateFailureType? updateFailure = null;
                        switch (imageResult.State)
                        {
                            case CatalogsDownloadImageResult.ResultState.NoInternetAccess:
                                updateFailure = UpdateFailureType.NoInternetAccessNonCritical;
                                break;
                            case CatalogsDownloadImageResult.ResultState.LowDiskSpace:
                                updateFailure = UpdateFailureType.LowDiskSpaceCritical;
                                break;
                            case CatalogsDownloadImageResult.ResultState.UnexpectedError:
                                updateFailure = UpdateFailureType.UnexpectedErrorCritical;
                                break;
                        }
                        // Only NoInternetAccess, LowDiskSpace and UnexpectedError are mapped
                        // here.
                        return await SetMaintainFailed(structVersion, updateFailure.Value);
                    }
                }
                
                // The session is updated before synchronizing, so a later background Sync uses
                // this image even if this synchronization fails.
                Context.SessionManager.CatalogsImageStructVersion = image.StructVersion;
                Context.SessionManager.CatalogsImageFullPath = image.FullName;

                SetMaintainStep(80, "Синхронизация справочников...", structVersion);
                var synchronizationResult = await service.SynchronizeImage(image);

                // On success the session points at the image that synchronization returned.
                if (synchronizationResult.State == CatalogsSynchronizationImageResult.ResultState.Ok)
                {
                    Context.SessionManager.CatalogsImageStructVersion = synchronizationResult.Image.StructVersion;
                    Context.SessionManager.CatalogsImageFullPath = synchronizationResult.Image.FullName;
                }

                UpdateFailureType? finalError;

                // Each failure state maps to one UpdateFailureType, with SchemaMismatch becoming
                // StructVersionMismatch; any other state falls through to the success path.
                if (synchronizationResult.State == CatalogsSynchronizationImageResult.ResultState.UnexpectedError)
                {
                    finalError = await SetMaintainFailed(structVersion, UpdateFailureType.UnexpectedErrorCritical);
                    return finalError;
                }

                if (synchronizationResult.State == CatalogsSynchronizationImageResult.ResultState.LowDiskSpace)
                {
                    finalError = await SetMaintainFailed(structVersion, UpdateFailureType.LowDiskSpaceCritical);
                    return finalError;
                }

                if (synchronizationResult.State == CatalogsSynchronizationImageResult.ResultState.NoInternetAccess)
                {
                    finalError = await SetMaintainFailed(structVersion, UpdateFailureType.NoInternetAccessNonCritical);
                    return finalError;
                }

                if (synchronizationResult.State == CatalogsSynchronizationImageResult.ResultState.SchemaMismatch)
                {
                    finalError = await SetMaintainFailed(structVersion, UpdateFailureType.StructVersionMismatch);
                    return finalError;
                }
                
                // Reaching here counts as success, so null is returned.
                SetMaintainStep(100, "Завершение...", structVersion);
                return null;
            }
        }

        /// <summary>
        /// Same service setup as Maintain but without download or synchronization: it only records
        /// an existing local image in the session, which gives the background Sync a path to use.
        /// </summary>
        public void SetImage()
        {
            var syncOptions = new SQLiteSynchronizerOptions
            {
                ServerBaseUri = Urls.CatApiUrl,
                Infrastructure = new SynchronizerOptions.InfrastructureOptions
                {
                    ExceptionLogger = ex => FileLogger.GetLogger().LogException(ex, Context.GetVersion()),
                    MessageLogger = msg => FileLogger.GetLogger().LogText(msg)
                }
            };
            CatalogsService.SqliteSyncOptions = syncOptions;
            using (var service = new CatalogsService(
                       Context.GetCatalogsPath(),
                       Context.GetBuildType() == BuildType.Debug ? "dev" : "prod",
                       () =>
                       {
                           var storedVersion = DbProperties.GetValue("SqliteDbStructVer");
                           if (!string.IsNullOrEmpty(storedVersion))
                           {
                               return int.Parse(storedVersion);
                           }
                           return null;
                       },
                       ver => DbProperties.SetValue("SqliteDbStructVer", ver.ToString()),
                       ex => FileLogger.GetLogger().LogException(ex, Context.GetVersion()),
                       msg => FileLogger.GetLogger().LogText(msg)))
            {
                var image = service.GetImageToUse();
                                                                                                           
                // When no local image exists, the session values stay as they were.
                if (image != null)
                {
                    Context.SessionManager.CatalogsImageStructVersion = image.StructVersion;
                    Context.SessionManager.CatalogsImageFullPath = image.FullName;
                }
            }
        }

        /// <summary>
        /// No internet access and success are not critical, so the app can continue on local catalogs.
        /// Only disk, unexpected and client-version failures count.
        /// </summary>
        public bool IsCriticalAfterMaintain(UpdateFailureType? catSyncResult)
        {
            // Example: null and NoInternetAccessNonCritical give false; LowDiskSpaceCritical,
            // UnexpectedErrorCritical and StructVersionMismatch give true.
            return catSyncResult == UpdateFailureType.LowDiskSpaceCritical ||
                   catSyncResult == UpdateFailureType.UnexpectedErrorCritical || catSyncResult == UpdateFailureType.StructVersionMismatch;
        }
    }
}
