/*
 * Shows progress while a list of cloud documents is saved one by one on a worker task, with a
 * per-item log and a way to cancel. Each public download method resets the progress display and
 * creates a fresh cancellation source. It then runs a loop on Task.Run that saves each item, adds
 * an OK or error line through AddDetail, and refreshes the bar through UpdateProgress; both of
 * these marshal to the UI thread with Dispatcher.Invoke. The closing handler reads isProcessing to
 * decide whether to ask before cancelling. A summary box is shown on the UI thread once the loop
 * ends.
 */
namespace DALRETRO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using AppServices;
    using AppServices.Vsklad.DocumentsManager;
    using DevExpress.Xpf.Core;
    using Domain.Models.Documents;
    using DALRETRO.Helpers;

    /// <summary>
    /// Interaction logic for DownloadFromCloudWindow.xaml.
    /// </summary>
    public partial class DownloadFromCloudWindow
    {
        /// <summary>
        /// Set true by a download method before its task starts and false after its loop finishes;
        /// DXWindow_Closing reads it to decide whether closing needs confirmation.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// Replaced on every download call, and DXWindow_Closing cancels whichever source is
        /// current; token holds that source's token for the worker loop.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;
        private CancellationToken token;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadFromCloudWindow"/> class.
        /// </summary>
        public DownloadFromCloudWindow()
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        /// <summary>
        /// Загрузка ГТД из облака.
        /// </summary>
        /// <param name="list">Список ГТД.</param>
        public void DownloadGTDFromCloud(List<DocInfo> list)
        {
            // Runs before the task starts so the bar shows 0 of N at once. With an empty list the
            // loop body never runs and the all-success branch closes the window.
            this.UpdateProgress(0, list.Count, 0);
            this.cancelTokenSource = new CancellationTokenSource();
            this.token = this.cancelTokenSource.Token;
            this.isProcessing = true;

            // The saves run off the UI thread, so every UI update inside goes through the
            // Dispatcher; the method itself returns immediately.
            Task.Run(() =>
            {
                int count = 0;
                int errorCount = 0;
                foreach (var item in list)
                {
                    // Cancellation is checked only before each item, so a save already in progress
                    // finishes first. After this return no summary box is shown.
                    if (this.token.IsCancellationRequested)
                    {
                        return;
                    }

                    count++;
                    try
                    {
                        var cloudError = new CloudErrorInfo();

                        // Two failure paths are counted the same way: an error reported through
                        // cloudError, and an exception thrown by the save itself.
                        DocumentsManagerContext.SaveDocumentFromCloud(item.ID, cloudError);
                        if (cloudError.IsError)
                        {
                            errorCount++;
                            this.AddDetail($"ОШИБКА {item.RegistryNumber} ID: {item.ID} {cloudError.Message}");
                        }
                        else
                        {
                            this.AddDetail($"OK {item.RegistryNumber}");
                        }
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        this.AddDetail($"ОШИБКА {item.RegistryNumber} ID: {item.ID} {ex.Message}");
                    }

                    // Dispatcher.Invoke is synchronous, so the worker waits for the UI update
                    // before taking the next item. Example: after the third of ten items with one
                    // failure, the text reads 3 из 10 followed by ошибок: 1.
                    this.UpdateProgress(count, list.Count, errorCount);
                }

                this.isProcessing = false;

                // The success count is list.Count - errorCount; for example, 10 items with 2
                // errors report 8 loaded.
                this.Dispatcher.Invoke(() =>
                {
                    if (errorCount > 0)
                    {
                        MessageBox.Show(
                            this,
                            $"Успешно загружено документов: {list.Count - errorCount}, ошибок: {errorCount}.",
                            "Внимание!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        // On errors the window is left open with its log, and only the cancel
                        // button is disabled.
                        this.bCancel.IsEnabled = false;
                    }
                    else
                    {
                        MessageBox.Show(
                            this,
                            "Документы успешно загружены из облака.",
                            "Внимание!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        // Close raises DXWindow_Closing, but isProcessing is already false, so no
                        // confirmation is asked.
                        this.Close();
                    }
                });
            });
        }

        /// <summary>
        /// Загрузка ТС из облака.
        /// </summary>
        /// <param name="list">Список ТС.</param>
        public void DownloadGoodsTSFromCloud(List<GoodsTS> list)
        {
            this.UpdateProgress(0, list.Count, 0);
            this.cancelTokenSource = new CancellationTokenSource();
            this.token = this.cancelTokenSource.Token;
            this.isProcessing = true;

            Task.Run(() =>
            {
                int count = 0;
                int errorCount = 0;
                foreach (var item in list)
                {
                    if (this.token.IsCancellationRequested)
                    {
                        return;
                    }

                    count++;
                    try
                    {
                        // Same flow as DownloadGTDFromCloud, except that failure is signalled only
                        // by an exception from Context.SaveGoodsTSFromCloud.
                        Context.SaveGoodsTSFromCloud(item);
                        this.AddDetail($"OK {item.DocHeader.NumberView}");
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        this.AddDetail($"ОШИБКА {item.DocHeader.NumberView} {ex.Message}");
                    }

                    this.UpdateProgress(count, list.Count, errorCount);
                }

                this.isProcessing = false;

                this.Dispatcher.Invoke(() =>
                {
                    if (errorCount > 0)
                    {
                        MessageBox.Show(
                            this,
                            $"Успешно загружено документов: {list.Count - errorCount}, ошибок: {errorCount}.",
                            "Внимание!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        this.bCancel.IsEnabled = false;
                    }
                    else
                    {
                        MessageBox.Show(
                            this,
                            "Документы успешно загружены из облака.",
                            "Внимание!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        this.Close();
                    }
                });
            });
        }

        private void AddDetail(string msg)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The first message is set without a leading line break and later ones are
                // appended after CRLF; the box then scrolls so the newest line is visible.
                if (string.IsNullOrEmpty(this.eDetails.Text))
                {
                    this.eDetails.Text = msg;
                }
                else
                {
                    this.eDetails.Text += "\r\n" + msg;
                }

                this.eDetails.ScrollToEnd();
            });
        }

        /// <summary>
        /// Sets the maximum on every call, so the same method serves both the initial 0 of N and
        /// each later step. The error suffix is added only when countErrors is above zero.
        /// </summary>
        private void UpdateProgress(int count, int totalCount, int countErrors)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.progress.Maximum = totalCount;
                this.progress.Value = count;
                this.txtProgress.Text = $"Обработано документов {count} из {totalCount}";
                if (countErrors > 0)
                {
                    this.txtProgress.Text += $" ошибок: {countErrors}";
                }
            });
        }

        private void bCancel_Click(object sender, RoutedEventArgs e) => this.Close();

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            if (this.isProcessing)
            {
                var result = MessageBox.Show(
                    this,
                    "Вы действительно хотите прервать загрузку документов из облака?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                // Yes lets the close proceed and signals the worker to stop before its next item.
                // No sets e.Cancel so the window stays open and loading goes on.
                if (result == MessageBoxResult.Yes)
                {
                    this.bCancel.IsEnabled = false;
                    this.cancelTokenSource.Cancel();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
