/*
 * Shows a DevExpress window that imports customs and financial documents from the given files, or
 * merges them with declaration data, on a background task while a shared progress object drives
 * the progress bar and carries the cancel flag. Import mode needs a caller to start one of the
 * public Do... methods. Merge mode starts from the Loaded handler based on the document type.
 * Merging customs receipts is a multi-step wizard: load the files into a preview, pick one
 * declaration per registration number, choose the fields to merge, optionally make a restore
 * point, then run the merge. Each path ends by showing the returned documents in the report grid.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DALRETRO
{
    public partial class ImportPurchaseInvoicesWindow : DXWindow
    {
        // массив файлов с полным путем до них
        private readonly string[] files;
        /// <summary>
        /// One progress object, bound to the progress bar and step text, is passed to every import,
        /// load and merge call; its IsCancel flag is how the Cancel button and window closing ask
        /// for a stop.
        /// </summary>
        private readonly ProgressImportPurchaseInvoice progressImportPurchaseInvoice;
        /// <summary>
        /// Receipts loaded for the merge preview. The preview grid binds to this same instance, so
        /// it is cleared and refilled rather than replaced.
        /// </summary>
        public ObservableCollection<ImportCSReceiptInfo> Receipts { get; set; } = new ObservableCollection<ImportCSReceiptInfo>();
        /// <summary>
        /// The two lists behind the field-picker list boxes. A merge field is moved between them by
        /// the arrow buttons, and only selectedParametes is passed to the merge.
        /// </summary>
        private readonly ObservableCollection<MergeParameterType> availableParameters;
        private readonly ObservableCollection<MergeParameterType> selectedParametes;
        /// <summary>
        /// The order of the enum sets the order in which fields appear in the available list.
        /// </summary>
        private readonly List<MergeParameterType> parameters = Enum.GetValues(typeof(MergeParameterType)).Cast<MergeParameterType>().ToList();
        /// <summary>
        /// Only read in merge mode, where it picks which load or merge runs on Loaded.
        /// </summary>
        private readonly DocType? mergeDocType;
        private readonly bool isImportMode;
        /// <summary>
        /// Mirrors the "skip non-empty values" checkbox and is passed to the customs receipt merge.
        /// </summary>
        private bool skipNonEmptyValues;
        /// <summary>
        /// When true, the user is never asked about a restore point before a merge.
        /// </summary>
        private readonly bool skipBackupMaking;
        /// <summary>
        /// Set only after a merge has thrown, so the Closing handler lets the window close even
        /// though the progress panel is still showing.
        /// </summary>
        private bool isExceptionOnMerge;

        /// <summary>
        /// isImportMode selects both the window title and whether Loaded starts any work.
        /// mergeDocType matters only when isImportMode is false.
        /// </summary>
        public ImportPurchaseInvoicesWindow(string[] files, bool isImportMode = true, DocType? mergeDocType = null, bool skipBackupMaking = false)
        {
            InitializeComponent();
            this.files = files;
            this.mergeDocType = mergeDocType;
            this.isImportMode = isImportMode;
            this.skipBackupMaking = skipBackupMaking;
            WindowHelper.SetSmallIcon(this);
            progressImportPurchaseInvoice = new ProgressImportPurchaseInvoice(progressBar, txtProgressStep);
            availableParameters = new ObservableCollection<MergeParameterType>();
            selectedParametes = new ObservableCollection<MergeParameterType>();
            Title = isImportMode ? "Импорт документов" : "Объединение с данными из файлов ДТ";
        }

        #region Methods

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public void DoImport()
        {
            // The task is created cold and started explicitly, so this method returns at once. The
            // grid is filled later through the dispatcher at ApplicationIdle priority, because the
            // result arrives on a pool thread. The four methods below follow the same pattern and
            // differ only in the Context call.
            var task = new Task(() =>
            {
                var docs = Context.ImportPurchaseInvoiceFromXD3(files, progressImportPurchaseInvoice);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    gridProgress.Visibility = Visibility.Collapsed;
                    gridReport.Visibility = Visibility.Visible;
                    grid.ItemsSource = docs;
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public void DoImportCSReceipts()
        {
            var task = new Task(() =>
            {
                var docs = Context.ImportCSReceiptsFromXD3(files, progressImportPurchaseInvoice);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    gridProgress.Visibility = Visibility.Collapsed;
                    gridReport.Visibility = Visibility.Visible;
                    grid.ItemsSource = docs;
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public void DoImportCSExpenses()
        {
            var task = new Task(() =>
            {
                var docs = Context.ImportCSExpensesFromXD3(files, progressImportPurchaseInvoice);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    gridProgress.Visibility = Visibility.Collapsed;
                    gridReport.Visibility = Visibility.Visible;
                    grid.ItemsSource = docs;
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public void DoImportFSExpenses()
        {
            var task = new Task(() =>
            {
                var docs = Context.ImportFSExpensesFromXD3(files, progressImportPurchaseInvoice);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    gridProgress.Visibility = Visibility.Collapsed;
                    gridReport.Visibility = Visibility.Visible;
                    grid.ItemsSource = docs;
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public void DoImportFSReceipts()
        {
            var task = new Task(() =>
            {
                var docs = Context.ImportFSReceiptsFromXD3(files, progressImportPurchaseInvoice);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    gridProgress.Visibility = Visibility.Collapsed;
                    gridReport.Visibility = Visibility.Visible;
                    grid.ItemsSource = docs;
                }));
            });
            task.Start();
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public async Task DoMergeFSReceipts()
        {
            // Awaiting Task.Run keeps the window responsive. The Dispatcher.Invoke then runs the
            // panel switch on the UI thread even if the continuation resumes elsewhere. The value
            // true is passed straight to Context and is not taken from any checkbox.
            var docs = await Task.Run(() => Context.MergeFSReceiptsWithDt(files, true, progressImportPurchaseInvoice));
            Application.Current.Dispatcher.Invoke(() =>
            {
                gridProgress.Visibility = Visibility.Collapsed;
                gridReport.Visibility = Visibility.Visible;
                grid.ItemsSource = docs;
            });
        }

        /// <summary>
        /// Обработка файлов в отдельном потоке с отображением информации о прогрессе
        /// </summary>
        public async Task DoMergeFSExpenses()
        {
            var docs = await Task.Run(() => Context.MergeFSExpensesWithDt(files, true, progressImportPurchaseInvoice));
            Application.Current.Dispatcher.Invoke(() =>
            {
                gridProgress.Visibility = Visibility.Collapsed;
                gridReport.Visibility = Visibility.Visible;
                grid.ItemsSource = docs;
            });
        }
        #endregion

        #region Events
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the flag and disables the button so it cannot be pressed again. Whether
            // the running operation stops depends on Context reading the flag. The sender and
            // event arguments are unused, which is why the Closing handler can pass nulls.
            progressImportPurchaseInvoice.IsCancel = true;
            bCancel.IsEnabled = false;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            // After a failed merge the wizard panels are left as they were, so without this early
            // return the progress check below would block the Close() issued from the merge's
            // catch block.
            if (isExceptionOnMerge) return;

            // While an operation is running, closing turns into a cancel request and the window
            // stays open. The user has to close it again once the report is shown.
            if (gridProgress.Visibility == Visibility.Visible)
            {
                bCancel_Click(null, null);
                e.Cancel = true;
                return;
            }

            // The overlay is visible only while a restore point is being created. The cancel flag
            // is set before the merge starts, and the merge uses that same progress object.
            if (overlayRectangle.Visibility == Visibility.Visible)
            {
                DXMessageBox.Show(this, "Операция будет отменена после создания точки восстановления.\r\n\r\nИзменений в документах не будет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                bCancel_Click(null, null);
                e.Cancel = true;
                return;
            }
        }

        private async void bApplyMerge_Click(object sender, RoutedEventArgs e)
        {
            // An empty field list stops here, before any backup prompt or panel change.
            if (selectedParametes.Count == 0)
            {
                DXMessageBox.Show(this, "Необходимо выбрать поля для объединения", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (!skipBackupMaking && DXMessageBox.Show(this, "Хотите создать точку восстановления перед выполнением операции?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    overlayRectangle.Visibility = Visibility.Visible;
                    txtMakingBackup.Visibility = Visibility.Visible;
                    gridSelectProperties.IsEnabled = false;
                    busyDecorator.IsActive = true;
                    // The overlay, caption and busy indicator stay up for the whole backup. The
                    // finally block resets them whether the backup succeeds or throws. A failed
                    // backup returns after the error dialog, leaving the user on the field
                    // selection screen with no merge run.
                    await new UpdaterHelper().CreateBakup(this);
                }
                catch (Exception ex)
                {
                    ExceptionWindow w = new ExceptionWindow(ex);
                    w.ShowDialog();
                    return;
                }
                finally
                {
                    overlayRectangle.Visibility = Visibility.Collapsed;
                    txtMakingBackup.Visibility = Visibility.Collapsed;
                    gridSelectProperties.IsEnabled = true;
                    busyDecorator.IsActive = false;
                }
            }

            gridPeviewLoadDocs.Visibility = Visibility.Collapsed;
            gridSelectProperties.Visibility = Visibility.Collapsed;
            gridProgress.Visibility = Visibility.Visible;

            try
            {
                // Only receipts marked IsSelected are passed, together with a list copy of the
                // chosen fields. Because this async void handler was entered on the UI thread, the
                // code after the await runs there too, so the controls are set directly without a
                // dispatcher.
                var docs = await Task.Run(() => Context.MergeCSReceiptsWithDt(Receipts.Where(x => x.IsSelected).ToList(), selectedParametes.ToList(), skipNonEmptyValues, progressImportPurchaseInvoice));
                gridProgress.Visibility = Visibility.Collapsed;
                gridReport.Visibility = Visibility.Visible;
                gridPeviewLoadDocs.Visibility = Visibility.Collapsed;
                grid.ItemsSource = docs;
            }
            catch (Exception ex)
            {
                ExceptionWindow w = new ExceptionWindow(ex)
                {
                    Owner = this
                };
                w.ShowDialog();
                // This is set before Close() so the Closing handler does not treat the visible
                // progress panel as a running operation.
                isExceptionOnMerge = true;
                Close();
            }
        }

        /// <summary>
        /// The loaded receipts replace the contents of Receipts in place, then the preview panel
        /// and its cancel button are shown. This is the first wizard step for customs receipt
        /// merges.
        /// </summary>
        public async Task DoLoadCSReceipts()
        {
            var receipts = await Task.Run(() => Context.LoadCSReceiptsFromXD3(files, progressImportPurchaseInvoice));

            Application.Current.Dispatcher.Invoke(() =>
            {
                Receipts.Clear();
                foreach (var receipt in receipts)
                {
                    Receipts.Add(receipt);
                }
                gridDocs.ItemsSource = Receipts;
                gridProgress.Visibility = Visibility.Collapsed;
                gridPeviewLoadDocs.Visibility = Visibility.Visible;
                bCancelLoadMissing.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Обновить значения доступных для выбора параметров
        /// </summary>
        private void RefreshAvailableParametersCSReceipt()
        {
            // Every enum value not yet selected is added to the available list if it is missing.
            // Values are never removed here; only the arrow handlers remove them. Example: with
            // parameters [A, B, C], selected [B] and available [A], the list is [A, C] and only C
            // is appended.
            var list = parameters.Except(selectedParametes).ToList();
            if (!list.Any() && selectedParametes.Count == 0)
            {
                list = parameters;
            }

            foreach (var param in list.ToList())
            {
                if (!availableParameters.Contains(param))
                {
                    availableParameters.Add(param);
                }
            }

            // Rebinding to the same collections is harmless on repeat calls. It matters on the
            // first call, when the list boxes are not bound yet.
            lbAvailableParameters.ItemsSource = availableParameters;
            lbChoicedParameters.ItemsSource = selectedParametes;

            if (availableParameters.Any())
            {
                // Preselects the first available field, so a single right-arrow click moves
                // something without a manual selection.
                lbAvailableParameters.SelectedIndex = 0;
            }
        }

        private void bOKPewview_Click(object sender, RoutedEventArgs e)
        {
            // IsOK marks a receipt that can be used for the merge. With none, the wizard does not
            // advance.
            if (!Receipts.Any(x => x.IsOK))
            {
                DXMessageBox.Show(this, "Среди выбранных файлов нет ни одной ДТ, которая может использоваться для объединения", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var regNums = new List<string>();
            // Receipts are grouped by registration number. A group is reported only when some
            // receipt in it exists locally but none is at once OK, selected and locally existing.
            // Example: R1 has two local receipts, neither selected, so R1 is listed; R2 has no
            // local receipt at all, so it is skipped.
            foreach (var customDeclaration in Receipts.GroupBy(x => x.RegNum).ToList())
            {
                if (customDeclaration.Any(x => x.IsRegNumExistsLocally) == false)
                {
                    continue;
                }

                if (customDeclaration.Any(x => x.IsOK && x.IsSelected && x.IsRegNumExistsLocally) == false)
                {
                    regNums.Add(customDeclaration.Key);
                }
            }

            if (regNums.Count > 0)
            {
                // Answering No keeps the user on the preview so a declaration can be chosen. Yes
                // continues with those numbers left unmerged.
                if (DXMessageBox.Show(this, "\r\nДля документа(-ов): " + string.Join(", ", regNums) + " не выбрана ДТ для объединения\r\n\r\nХотите продолжить (нажмите Нет, чтобы вернуться и выбрать ДТ)?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
            }

            gridPeviewLoadDocs.Visibility = Visibility.Collapsed;
            gridSelectProperties.Visibility = Visibility.Visible;

            RefreshAvailableParametersCSReceipt();
        }

        private void bCancelLoadMissing_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bArrowRight_Click(object sender, RoutedEventArgs e)
        {
            // Every highlighted item is added to the selected list, but only the single
            // SelectedItem is removed from the available list.
            foreach (MergeParameterType selectedItem in lbAvailableParameters.SelectedItems)
            {
                selectedParametes.Add(selectedItem);
            }

            if (lbAvailableParameters.SelectedItem is MergeParameterType selectedMatchType)
            {
                availableParameters.Remove(selectedMatchType);
                lbChoicedParameters.SelectedItem = selectedMatchType;
            }
        }

        private void bDoublearrowRight_Click(object sender, RoutedEventArgs e)
        {
            // Iterates over a copy, because the loop removes items from availableParameters
            // itself.
            foreach (var param in availableParameters.ToList())
            {
                availableParameters.Remove(param);
                selectedParametes.Add(param);
            }

            RefreshAvailableParametersCSReceipt();
        }

        private void bArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            foreach (MergeParameterType item in lbChoicedParameters.SelectedItems.Cast<ParameterType>().ToList())
            {
                selectedParametes.Remove(item);
            }
            RefreshAvailableParametersCSReceipt();
        }

        private void bDoubleArrowLeft_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets the refresh below restore every enum value that is not
            // already in the available list.
            selectedParametes.Clear();
            RefreshAvailableParametersCSReceipt();
        }

        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            // Keeps the choice exclusive per registration number. Checking one receipt clears
            // IsSelected on every other receipt with the same RegNum. The handler relies on the
            // check box Tag holding the row's ImportCSReceiptInfo.
            if (sender is DevExpress.Xpf.Editors.CheckEdit ce && ce.Tag is ImportCSReceiptInfo changedInfo)
            {
                foreach (var existInfo in Receipts)
                {
                    if (existInfo == changedInfo)
                    {
                        continue;
                    }
                    if (existInfo.RegNum != changedInfo.RegNum)
                    {
                        continue;
                    }
                    existInfo.IsSelected = false;
                }
            }
        }

        private void cbSkipNonEmptyValues_Checked(object sender, RoutedEventArgs e)
        {
            // The flag is read from IsChecked rather than set to true, so the same handler also
            // gives the right value if it is wired to unchecking.
            skipNonEmptyValues = cbSkipNonEmptyValues.IsChecked == true;
        }

        private void bBack_Click(object sender, RoutedEventArgs e)
        {
            // Returns from field selection to the preview. The chosen fields and receipt
            // selections are kept, so going forward again resumes where the user left off.
            gridProgress.Visibility = Visibility.Collapsed;
            gridPeviewLoadDocs.Visibility = Visibility.Visible;
            bCancelLoadMissing.Visibility = Visibility.Visible;
            gridSelectProperties.Visibility = Visibility.Collapsed;
        }
        #endregion

        private async void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // In import mode nothing starts here. For CSReceipt only the preview loads, and the
            // merge waits for the wizard. FSReceipt and FSExpense merge at once, and any other
            // value, including null, throws.
            if (!isImportMode)
            {
                switch (mergeDocType)
                {
                    case DocType.CSReceipt:
                        await DoLoadCSReceipts();
                        break;
                    case DocType.FSReceipt:
                        await DoMergeFSReceipts();
                        break;
                    case DocType.FSExpense:
                        await DoMergeFSExpenses();
                        break;
                    default: throw new ArgumentException("unsupported mergeDocType value");
                }
            }
        }

    }

}
