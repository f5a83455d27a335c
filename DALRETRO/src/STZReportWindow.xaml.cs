/*
 * Collects the parameters for STZ reports: a date period, a free store and which of the offered
 * report types to build. Each report type becomes a checkbox whose Name encodes the enum value,
 * and SelectedReports decodes the checked ones. OK and the debug button validate the inputs in the
 * same order and set DialogResult only after every check passes. A separate button recalculates
 * registry balances in the background while a progress window owned by this dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Models.Catalogs;
using Sector.Registry.Models;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для STZReportWindow.xaml
    /// </summary>
    public partial class STZReportWindow : DXWindow
    {
        public STZReportWindow(List<STZReportSelectItem> avaReports)
        {
            InitializeComponent();
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);

            // MinValue is the editor's empty value and also the default of the DateTime
            // properties, so an untouched date stays at MinValue and the OK checks catch it.
            eBeginDate.NullValue = DateTime.MinValue;
            // The binding's source is this window, so the editors are tied to the BeginDate and
            // EndDate properties below.
            eBeginDate.SetBinding(BaseEdit.EditValueProperty, new Binding("BeginDate") { Source = this });
            eEndDate.NullValue = DateTime.MinValue;
            eEndDate.SetBinding(BaseEdit.EditValueProperty, new Binding("EndDate") { Source = this });

            sp.Orientation = Orientation.Vertical;
            cbSimple.Visibility = Visibility.Collapsed;

            innerStack = new List<CheckBox>();
            foreach (var item in avaReports)
            {
                // The name is "cb" plus the enum's integer value, e.g. "cb3" for value 3, so
                // SelectedReports can recover the report type from the checkbox alone.
                var checkBox = new CheckBox { Name = "cb" + ((int)item.ReportType).ToString(), Content = item.Name.ToString() };
                sp.Children.Add(checkBox);
                innerStack.Add(checkBox);
            }

            ObservableCollection<FreeStore> freeStores = AppServices.Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            cbFreeStore.ItemsSource = freeStores;

            Guid? currentFreeStoreID = AppServices.Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
            if (currentFreeStoreID.HasValue)
            {
                // SingleOrDefault gives null when the saved store is not in the catalog, leaving
                // nothing selected; two stores with the same ID would throw.
                cbFreeStore.SelectedItem = freeStores.SingleOrDefault(s => s.ID == currentFreeStoreID);
            }
        }

        private List<CheckBox> innerStack { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public List<STZReportEnum> SelectedReports
        {
            get
            {
                var reports = new List<STZReportEnum>();
                foreach (CheckBox checkBox in innerStack)
                {
                    if (checkBox.IsChecked == true)
                    {
                        // Strips the "cb" prefix and parses the rest back to the enum, so "cb3"
                        // becomes value 3. The result follows checkbox order, which is the order
                        // of the reports passed in.
                        string code = checkBox.Name.Replace("cb", "");
                        reports.Add((STZReportEnum)int.Parse(code));
                    }
                }
                return reports;
            }
        }

        public string StoreCode
        {
            get
            {
                var store = cbFreeStore.SelectedItem as FreeStore;
                if (store != null)
                    return store.Code.Trim().ToUpper();
                return "";
            }
        }

        public bool IsDebugReport { get; set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks run from the top of the form down and stop at the first failure, moving focus
            // to the offending editor where there is one.
            if (BeginDate == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату начала периода.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eBeginDate.Focus();
                return;
            }
            if (EndDate == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату окончания периода.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eEndDate.Focus();
                return;
            }
            if (cbFreeStore.SelectedItem as FreeStore == null)
            {
                DXMessageBox.Show(this, "Выберите склад.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cbFreeStore.Focus();
                return;
            }
            if (SelectedReports.Count == 0)
            {
                DXMessageBox.Show(this, "Выберете отчет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Registry data is checked last, so an empty registry is reported only once the form
            // itself is complete.
            if (!new RegistryManager().CreatePartRegistry().AnyRegistry())
            {
                DXMessageBox.Show(this, "Нет данных для построения отчета.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            DALRETRO.Helpers.FocusHelper.KeyDown(sender, e);
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            eBeginDate.Focus();
        }

        private void bRecalcRegistry_Click(object sender, RoutedEventArgs e)
        {
            var registry = Sector.Registry.Configuration.RegistryManager().CreatePartRegistry();
            if (!registry.AnyRegistry())
            {
                DXMessageBox.Show(this, "Нет данных для пересчета остатков.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The token and the progress object are shared between the progress window and the
            // recalculation task.
            var cancellationSource = new CancellationTokenSource();
            CancellationToken token = cancellationSource.Token;
            var progress = new RegistryProgress();
            progress.State = "Пересчет остатков по общему регистру...";
            progress.Percent = 0;

            var wnd = new RecalcRegistryProgress(cancellationSource, progress);
            wnd.Owner = this;
            wnd.Show();

            // Runs synchronously on the UI thread before the recalculation task is started.
            AppServices.Registry.RegistryContext.FixBagRecords();

            Task recalcTask = registry.RecalcRegistry(token, progress);
            recalcTask.ContinueWith(t =>
            {
                // On failure the progress window is closed, and the exception is rethrown on the
                // UI thread, unwrapped to its inner exception when there is one.
                if (t.IsFaulted)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        wnd.isCancel = true;
                        wnd.Close();
                        if (t.Exception.InnerException != null)
                            throw t.Exception.InnerException;
                        throw t.Exception;
                    }));
                }

                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    // isCancel is set before each close, and the success message appears only
                    // while it is still false, so a window already flagged gets no success
                    // message.
                    if (!wnd.isCancel)
                    {
                        wnd.isCancel = true;
                        wnd.Close();
                        MessageBox.Show(this, "Остатки успешно пересчитаны.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }));
            });
            // The continuation is attached before Start, so it is in place when the task runs.
            recalcTask.Start();
        }

        private void bDEbugReport_Click(object sender, RoutedEventArgs e)
        {
            // Same checks as OK, except that no report needs to be checked; IsDebugReport then
            // tells the caller which button closed the dialog.
            if (BeginDate == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату начала периода.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eBeginDate.Focus();
                return;
            }
            if (EndDate == DateTime.MinValue)
            {
                DXMessageBox.Show(this, "Введите дату окончания периода.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eEndDate.Focus();
                return;
            }
            if (cbFreeStore.SelectedItem as FreeStore == null)
            {
                DXMessageBox.Show(this, "Выберите склад.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cbFreeStore.Focus();
                return;
            }
            if (!new RegistryManager().CreatePartRegistry().AnyRegistry())
            {
                DXMessageBox.Show(this, "Нет данных для построения отчета.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            IsDebugReport = true;
            DialogResult = true;
        }
    }
}
