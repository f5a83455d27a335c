/*
 * Runs a fixed list of SQL Server maintenance commands as stages and shows the sizes of the
 * application database and tempdb files, and SQL Server memory use, before and after. On its first
 * Loaded event the control binds the stage list to the grid and reads the initial sizes, memory
 * and edition. A click on bOK_Click clears earlier stage results, then awaits DbOptimization,
 * which creates the shared CancellationTokenSource and races the background stage loop against
 * cancellation. If cancellation wins, the remaining stages are marked off before the outcome is
 * summarised. bCancel_Click only signals that token source, and OptimizationStage holds each
 * command's state, enabled flag, size change and exception.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Data;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Utils;
using DALRETRO.Domain;
using DALRETRO.Helpers;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using DALRETRO.Infrastructure.Logger;
using System.Threading.Tasks;

namespace DALRETRO.UserConfiguration
{
    // Досрочная оптимизация базы данных
    public partial class VDbOptimization : UserControl, INotifyPropertyChanged
    {
      

        /// <summary>
        /// Replaced at the start of each run by DbOptimization and read by the stage loop and
        /// bCancel_Click. It is null only until the first run starts. The using block disposes it
        /// when a run ends but leaves the field set.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private bool isBusy;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. bCancel_Click ignores
        /// clicks while it is false.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (isBusy == value)
                    return;

                isBusy = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loaded can fire again when the control is shown again, so this flag limits the grid
        /// binding and the first readings to one pass. The tip check above it still runs on every
        /// load.
        /// </summary>
        private bool isInitialized;


        private List<OptimizationStage> stages;
        // Список этапов оптимизации БД
        public List<OptimizationStage> Stages
        {
            get
            {
                // Built on first access and then reused, so all handlers share the same stage
                // objects. The loop runs them in list order. The stages built with allowAborting:
                // false cannot have their command cancelled, so a cancel request waits for them to
                // finish.
                return stages ?? (stages = new List<OptimizationStage>() {
                    new OptimizationStage      // Этап 1 "Дефрагментация индексов таблиц SQL Server"
                    (
                        "Дефрагментация индексов",
                        new SqlCommandHelper(CommandType.StoredProcedure, "pDBIndexDefrag")
                    ),
                    new OptimizationStage      // Этап 2 "Пересоздание индексов таблиц SQL Server"
                    (                              
                        "Переиндексация таблиц",
                        new SqlCommandHelper(CommandType.StoredProcedure, "pDBReindex"),
                        allowAborting: false                              
                    ),
                    new OptimizationStage      // Этап 3 "Обновление статистики"
                    (
                        "Обновление статистики таблиц",
                        new SqlCommandHelper(CommandType.StoredProcedure, "pDBUpdateStatistics")
                    ),
                    new OptimizationStage            // Этап 4 "Очистка журнала транзакций БД"
                    (
                        "Очистка логов базы Sector-ВЭД+",                        
                        new SqlCommandHelper(CommandType.Text, DbOptimizationContext.clearDalretroLdfStage),
                        allowAborting: false
                    ),
                    new OptimizationStage            // Этап 5 "Очистка журнала транзакций БД"
                    (
                        "Очистка логов базы tempdb",
                        new SqlCommandHelper(CommandType.Text, DbOptimizationContext.clearTempdbLdfStage),
                        allowAborting: false
                    )
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name. Stage changes are forwarded
        /// through this method under the name of Stages.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private double volumeDalretroLdf;
        public double VolumeDalretroLdf
        {
            get { return volumeDalretroLdf; }
            set
            {
                volumeDalretroLdf = value;

                OnPropertyChanged();
            }
        }

        private double volumeTempdbLdf;
        public double VolumeTempdbLdf
        {
            get { return volumeTempdbLdf; }
            set
            {
                volumeTempdbLdf = value;

                OnPropertyChanged();
            }
        }

        private double volumeDalretroMdf;
        public double VolumeDalretroMdf
        {
            get
            {
                return volumeDalretroMdf;
            }
            set
            {
                volumeDalretroMdf = value;

                OnPropertyChanged();
            }
        }

        private double volumeTempdbMdf;
        public double VolumeTempdbMdf
        {
            get { return volumeTempdbMdf; }
            set
            {
                volumeTempdbMdf = value;

                OnPropertyChanged();
            }
        }

        private double memoryConsumption;
        public double MemoryConsumption
        {
            get
            {
                return memoryConsumption;
            }
            set
            {
                memoryConsumption = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NaN means no delta has been measured yet. The first value comes from an
        /// UpdateRamConsumption(true) call.
        /// </summary>
        private double memoryConsumptionDelta = double.NaN;
        public double MemoryConsumptionDelta
        {
            get
            {
                return memoryConsumptionDelta;
            }
            set
            {
                memoryConsumptionDelta = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sums the four file sizes read by UpdateVolumeConsumption, in MB. For example, 500 + 20 +
        /// 100 + 8 gives 628.
        /// </summary>
        private double VolumeConsumption
        {
            get
            {
                return VolumeDalretroLdf + VolumeTempdbLdf + VolumeDalretroMdf + VolumeTempdbMdf;
            }
        }

        /// <summary>
        /// Stays NaN until UpdateVolumeConsumption(true) runs after a stage succeeds.
        /// </summary>
        private double volumeConsumptionDelta = double.NaN;
        public double VolumeConsumptionDelta
        {
            get
            {
                return volumeConsumptionDelta;
            }
            set
            {
                volumeConsumptionDelta = value;

                OnPropertyChanged();
            }
        }

        private string edition = string.Empty;
        public string Edition
        {
            get
            {
                return edition;                
            }
            set
            {
                edition = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Конструктор класса VDbOptimization.
        /// </summary>
        public VDbOptimization()
        {
            InitializeComponent();

            // Устанавливает вьюмодель текущего элемента управления как контекст
            DataContext = this;

            // Подписывает на событие Loaded пользовательских элементов управления
            Loaded += async (e1, a1) =>
            {
                // Открывает всплывающую подсказку
                if (Context.SessionManager.UserSettingsManager.TipsSettings.IsVisibleDbOptimizationTip == true)
                {
                    // Задает видимость элемента InfoTip = Visibility: Visible
                    vTip.Visibility = Visibility.Visible;

                    // Задает видимость элемента ShowTip = Visibility: Collapsed
                    bShowTip.Visibility = Visibility.Collapsed;
                }

                // Проверяет загрузку формы
                if (isInitialized)
                    return;

                // Перебирает список этапов
                foreach (var item in Stages)
                    item.PropertyChanged += (object s2, PropertyChangedEventArgs e2) => OnPropertyChanged(nameof(Stages));

                // Обновляет список этапов
                gridOptimizationStages.ItemsSource = Stages;

                // Обновляет свойство FocusedRow базы представления GridView
                gridOptimizationStages.View.FocusedRow = null;

                // Обновляет панель интерфейса
                await UpdateVolumeConsumption(false);
                // Both readings pass false, so the deltas stay NaN here. The values only become
                // the baseline for later comparisons.
                UpdateRamConsumption(false);

                // Получает название редакции базы данных
                Edition = DbOptimizationContext.GetDbEdition();

                // Задает переменной isInitialized = true
                isInitialized = true;
            };
        }

        /// <summary>
        /// Runs on a thread-pool thread so the blocking SQL calls keep the UI responsive. Each
        /// enabled stage runs synchronously, and its errors are recorded instead of thrown, so one
        /// failing stage does not stop the next. Cancellation is checked only between stages.
        /// </summary>
        private Task DbOptimizeLoop()
        {
            return Task.Run(async () =>
            {
                foreach (var stage in Stages)
                {
                    // Success, failure and cancellation all clear this flag. A later run therefore
                    // only executes stages whose flag has been set back to true, which also resets
                    // them to Unprocessed.
                    if (stage.IsStateEnabled == false)
                        continue;
                    
                    // The focused row belongs to the UI thread, so it is set through the
                    // dispatcher. Invoke waits until the row has moved before the stage starts.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() => viewOptimizationStages.FocusedRow = stage));
                    try
                    {
                        stage.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        FileLogger.GetLogger().LogText($"exception: stage {stage.Description}");
                        FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                        // Kept so that a click on the stage's state cell can open the error
                        // details in ExceptionWindow.
                        stage.Exception = ex;
                    }

                    // ExecuteNonQuery blocks until the command returns, so a cancel request is
                    // noticed only here. Breaking at this point also skips the size and memory
                    // refresh for that stage.
                    if (cancellationTokenSource?.IsCancellationRequested == true)
                        break;

                    if (stage.State == StageState.Success)
                    {
                        // The delta is the change in the four-file total since the previous
                        // reading. For example, a drop from 628 to 600 gives -28, which is stored
                        // as this stage's SizeDifference.
                        await UpdateVolumeConsumption(true);

                        stage.SizeDifference = VolumeConsumptionDelta;
                    }

                    // Memory is re-read after a successful or cancelled stage, but not after a
                    // failure.
                    if (stage.State != StageState.Failure)
                        UpdateRamConsumption(true);

                    // Clearing the flag after a success keeps the state at Success, because the
                    // setter changes only non-success states to Canceled.
                    if (stage.State == StageState.Success)
                        stage.IsStateEnabled = false;
                }
            });
        }

        /// <exception cref="TaskCanceledException"/>
        private async Task DbOptimizationCancellable(CancellationToken cancellationToken)
        {
            // This completion source is never given a result. It only becomes canceled when the
            // token fires, and Register runs the callback at once if the token is already
            // cancelled.
            var cancellationTask = new TaskCompletionSource<OptimizationCompletedResult>();
            cancellationToken.Register(() => cancellationTask.TrySetCanceled());

            // Started before the race, so the loop runs whether or not cancellation comes first.
            var optimizeTask = DbOptimizeLoop();

            // WhenAny returns the first task to finish, and the second await passes on that task's
            // outcome. Cancellation surfaces as TaskCanceledException, and a loop exception
            // surfaces as itself. When cancellation wins, the loop keeps running until its own
            // check between stages.
            await await Task.WhenAny(optimizeTask, cancellationTask.Task);
        }

        /// <summary>
        /// Called after cancellation. It cancels or waits out the running stage and disables every
        /// Unprocessed stage, which makes it Canceled. Stages that already finished keep their
        /// state.
        /// </summary>
        private Task DbOptimizationCancelStages()
        {
            return Task.Run(async () =>
            {
                foreach (var s in Stages)
                {
                    if (s.State == StageState.InProgress)
                    {
                        if (s.AllowAborting == true)
                        {
                            s.Cancel();
                            // Clearing the flag moves the in-progress stage to Canceled at once.
                            // The exception then raised inside Execute may still change the final
                            // state.
                            s.IsStateEnabled = false;
                        }
                        else
                        {
                            // Invoke blocks this pool thread until the user closes the warning, so
                            // polling starts only after that.
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                DXMessageBox.Show(this,
                                    "Текущая выполняемая стадия не может быть отменена и будет выполнена.",
                                    "Внимание!",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                            }));

                            // Works across threads because State is backed by a volatile field
                            // that the loop thread writes.
                            while (s.State == StageState.InProgress)
                            {
                                await Task.Delay(250).ConfigureAwait(false);
                            }
                            // Leaves Success in place if the stage succeeded. Any other state
                            // becomes Canceled.
                            s.IsStateEnabled = false;
                        }
                    }
                    else if (s.State == StageState.Unprocessed)
                    {
                        s.IsStateEnabled = false;
                    }
                }
            });
        }

        /// <summary>
        /// The Description texts are what GetEnumDescription puts into the summary message in
        /// bOK_Click.
        /// </summary>
        public enum OptimizationCompletedResult
        {
            [Description("Оптимизация была выполнена успешно.")]
            AllSuccess, 
            [Description("Оптимизация была отменена.")]
            AllCanceled, 
            [Description("Оптимизация завершилась неудачно.")]
            AllFailed, 
            [Description("Оптимизация завершилась с ошибками.")]
            SomeFailed,
            [Description("Оптимизация частично выполнена.")]
            SomeCanceled,
            [Description("Оптимизация завершена.")]
            Other
        };

        /// <summary>
        /// Called from the UI thread, and the awaits here have no ConfigureAwait(false), so the
        /// finally block resumes on the UI thread and may touch the grid. The result is computed
        /// even when an exception is passed on.
        /// </summary>
        private async Task<OptimizationCompletedResult> DbOptimization()
        {
            OptimizationCompletedResult result;

            using (cancellationTokenSource = new CancellationTokenSource())
            {
                try
                {
                    await DbOptimizationCancellable(cancellationTokenSource.Token);
                }
                catch (TaskCanceledException)
                {
                    // Waits until the running stage is dealt with, so the result below reflects
                    // the final stage states.
                    await DbOptimizationCancelStages();
                }
                catch
                {
                    throw;
                }
                finally
                {
                    gridOptimizationStages.View.FocusedRow = null;
                    result = DbOptimizationGetResult();
                }
            }

            return await Task.FromResult(result);
        }

        /// <summary>
        /// The checks run in order, and the first match wins. For example, Success, Success,
        /// Canceled, Canceled, Canceled gives SomeCanceled. Success, Failure and Canceled together
        /// give SomeFailed, because that check comes first. Only Canceled and Failure, with no
        /// Success, gives Other. All five stages count, including stages skipped because they kept
        /// Success from an earlier run.
        /// </summary>
        private OptimizationCompletedResult DbOptimizationGetResult()
        {
            if (Stages.All(x => x.State == StageState.Success))
                return OptimizationCompletedResult.AllSuccess;

            if (Stages.All(x => x.State == StageState.Canceled))
                return OptimizationCompletedResult.AllCanceled;

            if (Stages.All(x => x.State == StageState.Failure))
                return OptimizationCompletedResult.AllFailed;

            if (Stages.Any(x => x.State == StageState.Success) && Stages.Any(x => x.State == StageState.Failure))
                return OptimizationCompletedResult.SomeFailed;

            if (Stages.Any(x => x.State == StageState.Success) && Stages.Any(x => x.State == StageState.Canceled))
                return OptimizationCompletedResult.SomeCanceled;

            return OptimizationCompletedResult.Other;
        }

        private async Task UpdateVolumeConsumption(bool updateDelta)
        {
            // Takes the old total before the four reads, so the delta covers the whole refresh.
            double tempValue = this.VolumeConsumption;

            // ConfigureAwait(false) lets the later setters, and their PropertyChanged events, run
            // on a thread-pool thread.
            VolumeDalretroMdf = await DbOptimizationContext.GetDbSizeMb(DALRETRO.AppServices.Context.SessionManager.Database, (int)DbOptimizationContext.Memory.MdfDatabase).ConfigureAwait(false);
            VolumeDalretroLdf = await DbOptimizationContext.GetDbSizeMb(DALRETRO.AppServices.Context.SessionManager.Database, (int)DbOptimizationContext.Memory.LdfDatabase).ConfigureAwait(false);

            VolumeTempdbMdf = await DbOptimizationContext.GetDbSizeMb("tempdb", (int)DbOptimizationContext.Memory.MdfDatabase).ConfigureAwait(false);
            VolumeTempdbLdf = await DbOptimizationContext.GetDbSizeMb("tempdb", (int)DbOptimizationContext.Memory.LdfDatabase).ConfigureAwait(false);

            // For example, 628 before and 600 after gives a VolumeConsumptionDelta of -28.
            if (updateDelta == true)
                VolumeConsumptionDelta = VolumeConsumption - tempValue;
        }

        private void UpdateRamConsumption(bool updateDelta)
        {
            // The whole body runs on the UI thread because it shows and hides tbRamTextError, and
            // Invoke waits until it is done.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
            double tempValue = this.MemoryConsumption;

            // Обработка значения по умолчанию
            tbRamTextError.Visibility = Visibility.Collapsed;

            // Обновляет информацию об объеме установленной памяти.
            try
            {
                // If this read fails, MemoryConsumption keeps its previous value, so a requested
                // delta becomes 0.
                MemoryConsumption = DbOptimizationContext.GetSqlServerRamConsumption();
            }
            catch (SqlException ex) when (ex.Number == 300) // VIEW SERVER PERFORMANCE STATE
            {
                // Пишет ошибку в лог
                FileLogger.GetLogger().LogText("Нет разрешения VIEW SERVER (PERFORMANCE) STATE.");
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                
                tbRamTextError.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());

                tbRamTextError.Visibility = Visibility.Visible;
            }

            // For example, 1200 before and 1100 after gives -100.
            if (updateDelta == true)
                MemoryConsumptionDelta = this.MemoryConsumption - tempValue;
            }));
        }

        /// <summary>
        /// Запускает дефрагментацию и реиндексацию индексов всех таблиц базы данных.
        /// </summary>
        /// <remarks>
        /// Выполняет бизнес-логику для кнопки, когда она нажата.
        /// Подписка на событие Click даётся в файле vDbOptimization.xaml.
        /// </remarks>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private async void bOK_Click(object sender, RoutedEventArgs e)
        {
            // volumeBefore is taken before the run, so the final message reports the change over
            // all stages together, not the last stage's delta.
            try
            {
                // Предварительная инициализация
                double volumeBefore = VolumeConsumption;
                double memoryBefore = MemoryConsumption;

                foreach (var item in Stages)
                {
                    if (item.Exception != null)
                        item.Exception = null;

                    // A NaN difference also counts as not equal to 0 here. So every stage starts
                    // the run at 0, and stages skipped in this run show 0.
                    if (item.SizeDifference != 0)
                        item.SizeDifference = 0;
                }

                // Задаёт параметр IsBusy = true
                IsBusy = true;

                var result = await DbOptimization();

                // Задаёт параметр IsBusy = false
                IsBusy = false;

                // Only a negative delta adds the freed-space line. For example, -27.6 is rounded
                // to 28 and shown as '28 Mb'.
                double consumptionDelta = VolumeConsumption - volumeBefore;

                // Окно информационного сообщения
                DXMessageBox.Show(this, result.GetEnumDescription() + (consumptionDelta < 0
                    ? $"\r\nОчищено дискового пространства: '{Math.Round(Math.Abs(consumptionDelta), 0)} Mb'."
                    : string.Empty),
                "Внимание!",
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk
                );
            }
            catch
            {
                // Resets the flag so later cancel clicks are ignored, then passes the exception
                // on.
                IsBusy = false;

                throw;
            }
        }

        /// <summary>
        /// Отменяет запущенный процесс оптимизации базы данных.
        /// </summary>
        /// <remarks>
        /// Выполняет бизнес-логику для кнопки, когда она нажата.
        /// Подписка на событие Click даётся в файле vDbOptimization.xaml.
        /// </remarks>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Обработка ситации, если пользователь перешел в другое окно, а потом опять возвращается
            if (IsBusy == false)
                return;

            // Если нет возможности отмены запущенной операции.
            if (cancellationTokenSource == null)
            {
                // Окно информационного сообщения
                DXMessageBox.Show(this, 
                    "Данная операция не может быть отменена.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                // The token source is null only before the first run has started.
                return;
            }

            // Если отмена уже была запущена.
            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                // Окно информационного сообщения
                DXMessageBox.Show(this,
                    "Отмена уже запущена. Пожалуйста, подождите.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);

                // A second cancel request during the same run changes nothing, so the user is only
                // told to wait.
                return;
            }

            // Если пользователь нажал "Нет", то текущий выполняемый процесс не отменяется.
            if (DXMessageBox.Show(this,
                "Вы действительно хотите отменить оптимизацию?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            // Checked again because the run may have finished while the modal question was open.
            if (IsBusy == false) return;

            // Отмена запущенной операции.
            cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Показывает всплывающую подсказку.
        /// </summary>
        /// <remarks>
        /// Выполняет бизнес-логику для кнопки, когда она нажата.
        /// Подписка на событие Click даётся в файле vDbOptimization.xaml.
        /// </remarks>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private void bShowTip_Click(object sender, RoutedEventArgs e)
        {
            // Задает видимость элемента InfoTip = Visibility: Visible
            vTip.Visibility = Visibility.Visible;

            // Задает видимость элемента ShowTip = Visibility: Collapsed
            bShowTip.Visibility = Visibility.Collapsed;

            // Сохраняет значения свойства "IsVisibleDbOptimizationTip" в локальном хранилище.
            Context.SetVisibilityDbOptimizationTip(true);
        }

        /// <summary>
        /// Обработчик события "OnCloseTip" для кнопки, когда она нажата.
        /// Подписка на событие OnCloseTip даётся в файле vDbOptimization.xaml.
        /// </summary>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private void VTip_OnCloseTip(object sender, EventArgs e)
        {
            // Задает видимость элемента ShowTip = Visibility: Visible
            bShowTip.Visibility = Visibility.Visible;

            // Сохраняет значения свойства "IsVisibleDbOptimizationTip" в локальном хранилище.
            Context.SetVisibilityDbOptimizationTip(false);
        }

        /// <summary>
        /// Обновляет количество потребляемого и свободного пространства.
        /// </summary>
        /// <remarks>
        /// Выполняет бизнес-логику для кнопки, когда она нажата.
        /// Подписка на событие Click даётся в файле vDbOptimization.xaml.
        /// </remarks>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private async void bUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The file sizes are refreshed without a delta, while the memory reading does compute
            // one. Exceptions are logged and not rethrown.
            IsBusy = true;
            try
            {
                await UpdateVolumeConsumption(false);
                UpdateRamConsumption(true);
            }
            catch (Exception ex)
            {
                FileLogger.GetLogger().LogException(ex, Context.GetVersion());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Отображение подробностей ошибки    
        /// </summary>
        /// <remarks>
        /// Выполняет бизнес-логику для курсора мыши, когда была нажата кнопка мыши.
        /// Подписка на событие MouseLeftButtonDown даётся в файле vDbOptimization.xaml.
        /// </remarks>
        /// <param name="sender">Объект, генерирующий событие.</param>
        /// <param name="e">Данные события.</param>
        private void viewOptimizationStages_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works out which grid element was clicked, from the element that raised the mouse
            // event.
            TableViewHitInfo hitInfo = viewOptimizationStages.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo == null) return;

            // Only a click on the state column's cell opens the details.
            if (hitInfo.InRowCell && hitInfo.Column.FieldName.Equals("state", StringComparison.OrdinalIgnoreCase))
            {
                var item = gridOptimizationStages.GetRow(hitInfo.RowHandle) as OptimizationStage;

                // The details window opens when the stage has failed or holds a recorded
                // exception.
                if (item.State != StageState.Failure && item.Exception == null)
                    return;

                var window = new ExceptionWindow(item.Exception);
                // The owner window makes the dialog modal over the window that contains this
                // control.
                window.Owner = WindowHelper.GetWindow(this);
                window.ShowDialog();
            }
        }
    }

    /// <summary>
    /// Wraps one SQL command for one stage. The state moves from Unprocessed to InProgress, and
    /// then to Success, Canceled or Failure. Execute runs on the loop thread while the UI and the
    /// cancel task read the flags, which is why the backing fields are volatile.
    /// </summary>
    public sealed class OptimizationStage : INotifyPropertyChanged
    {
        private volatile StageState stageState;

        public bool AllowAborting { get; set; }

        public StageState State 
        {
            get
            {
                return stageState;
            }
            set
            {
                if (stageState == value)
                    return;

                stageState = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clearing this flag while a stage is Unprocessed, InProgress or Failure turns it into
        /// Canceled.
        /// </summary>
        private volatile bool isStateEnabled = true;
        // задаёт флаг выполнения процедуры оптимизации 
        public bool IsStateEnabled
        {
            get
            {
                return isStateEnabled;
            }
            set
            {
                if (isStateEnabled == value)
                    return;

                isStateEnabled = value;

                // Setting the flag to true resets the stage to Unprocessed, so a failed or
                // cancelled stage runs again on the next run.
                if (isStateEnabled == true)
                    State = StageState.Unprocessed;
                else if (State != StageState.Success)
                    State = StageState.Canceled;

                OnPropertyChanged();
            }
        }

        #region Properties

        #region Изменения инициализируют элемент
        public string Description { get; set; } = string.Empty;


        /// <summary>
        /// NaN until the first run. bOK_Click sets it to 0 before each run, and the loop writes the
        /// measured delta after a success.
        /// </summary>
        private double sizeDifference = double.NaN;
        public double SizeDifference
        {
            get
            {
                return sizeDifference;
            }
            set
            {
                if (sizeDifference == value)
                    return;

                sizeDifference = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no change notification. It is written by DbOptimizeLoop and cleared by bOK_Click.
        /// </summary>
        public Exception Exception { get; set; }
        #endregion


        #endregion

        private readonly SqlCommandHelper commandWrapper;

        /// <summary>
        /// Изменения инициализируют элемент
        /// </summary>
        public OptimizationStage(string description, SqlCommandHelper commandWrapper, bool allowAborting = true, StageState initialState = StageState.Unprocessed)
        {
            this.Description = description;

            this.AllowAborting = allowAborting;
            // Assigns the field directly, so no PropertyChanged is raised during construction.
            this.stageState = initialState;
            this.commandWrapper = commandWrapper;
        }

        /// <summary>
        /// Выполняет запрос к базе данных и возвращает результат.
        /// Задает состояние стадии.
        /// Обрабатывает исключения.
        /// </summary>
        public TSource Execute<TSource>()
        {
            // On success the result comes back. An exception that has the error code below and a
            // cancel text in its message only marks the stage Canceled and does not throw.
            TSource result = default(TSource);
            State = StageState.InProgress;

            try
            {
                result = commandWrapper.Execute<TSource>();
                State = StageState.Success;
            }
            catch (SqlException ex) when (ex.ErrorCode == -2146232060 // отмена
                && (ex.Message.IndexOf("cancel", StringComparison.OrdinalIgnoreCase) >= 0 || ex.Message.IndexOf("отменена", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                State = StageState.Canceled;
            }
            catch
            {
                // The flag must be cleared before Failure is set, because clearing it turns any
                // non-success state into Canceled. In the other order the stage would end up
                // Canceled.
                IsStateEnabled = false;
                State = StageState.Failure;

                // Passes the exception to DbOptimizeLoop, which logs it and stores it on the
                // stage.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Выполняет не основанный на запросах Transact-SQL и возвращает только количество затрагиваемых строк.
        /// </summary>
        public void ExecuteNonQuery()
        {
            // The value from Execute<object> is discarded.
            Execute<object>();
        }

        /// <summary>
        /// Отменяет выполнение sql-команды.
        /// </summary>
        public void Cancel()
        {
            // Called from the cancel task's thread while ExecuteNonQuery is still blocked on the
            // loop thread.
            commandWrapper.Cancel();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
