/*
 * A window that searches documents by an identifier and lets the user open a found document or
 * export the results to Excel. The search runs on a background task and sends its results or
 * errors back to the UI thread through the dispatcher. While it runs, the input is locked and a
 * progress indicator is shown. Opening passes the focused result row to the ribbon given at
 * construction, from either a button or a double-click on a data row.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Registry;
using DALRETRO.AppServices.Reports.STZ.ReportIdentifier;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для FindByIdentifierWindow.xaml
    /// </summary>
    public partial class FindByIdentifierWindow : DevExpress.Xpf.Core.DXWindow
    {
        /// <summary>
        /// This ribbon opens documents for the selected search results.
        /// </summary>
        private readonly VRibbon vRibbon;
        public FindByIdentifierWindow(VRibbon vRibbon)
        {
            InitializeComponent();
            this.vRibbon = vRibbon;
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
        }        

        private void bFind_Click(object sender, RoutedEventArgs e)
        {
            // The text is read on the UI thread before the task starts, because the task cannot
            // touch controls directly.
            var identifier = eIdentifier.Text;

            if (identifier == null || identifier.Trim().Length == 0)
            {
                MessageBox.Show(this, "Заполните идентификатор", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                eIdentifier.Focus();
                return;
            }

            // The find button is hidden and the input disabled while searching, so no second
            // search can start until the task restores them.
            txtProgress.Visibility = Visibility.Visible;
            progress.Visibility = Visibility.Visible;
            bFind.Visibility = Visibility.Hidden;
            eIdentifier.IsEnabled = false;

            // Every control update goes through the dispatcher, on success and in the catch block
            // alike, so the UI is restored on both paths.
            var task = new Task(()=> {
                List<SearchResult> result;
                try
                {
                    // An exception from the search, or one thrown by the UI update and rethrown by
                    // Invoke, lands in the catch, which shows the full exception text.
                    result = RegistryContext.SearchByIdentifierFromDocs(identifier);
                    App.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => {
                        grid.ItemsSource = result;

                        txtProgress.Visibility = Visibility.Hidden;
                        progress.Visibility = Visibility.Hidden;
                        bFind.Visibility = Visibility.Visible;
                        eIdentifier.IsEnabled = true;
                        
                    }));
                }
                catch (Exception ex)
                {
                    App.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => {
                        MessageBox.Show(this, ex.ToString(), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

                        txtProgress.Visibility = Visibility.Hidden;
                        progress.Visibility = Visibility.Hidden;
                        bFind.Visibility = Visibility.Visible;
                        eIdentifier.IsEnabled = true;
                    }));
                }

            });
            task.Start();
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            eIdentifier.Focus();
        }

        private void bOpen_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no row is focused.
            if (!(view.FocusedRow is SearchResult row)) return;
            vRibbon.OpenBySearchResult(row);
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = view.CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo != null)
            {
                // Double-clicks on the row indicator, on an expand button or away from any data
                // row are ignored.
                if (hitInfo.HitTest == TableViewHitTest.Indicator || hitInfo.HitTest == TableViewHitTest.ExpandButton || grid.GetRow(hitInfo.RowHandle) == null) return;

                bOpen_Click(null, null);
            }

        }

        private void eIdentifier_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a search. During a search the editor is disabled and receives no keys.
            if (e.Key == Key.Return && bFind.IsEnabled)
                bFind_Click(null, null);
        }

        private void bExportExcel_Click(object sender, RoutedEventArgs e)
        {
            var itemsSource = grid.ItemsSource as List<SearchResult>;

            // Export needs at least one held result; the whole list, held or not, is then passed
            // to the report.
            if (itemsSource == null || !itemsSource.Where(a => a.IsHeld).Any()) {
                MessageBox.Show(this, "Нет данных для экспорта.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var dlg = new Microsoft.Win32.SaveFileDialog();
            // The default name is the prefix plus the local time as yyyyMMdd_HHmmss, so exports
            // get distinct names unless two are made within the same second.
            dlg.FileName = $"Отчет_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}"; 
            dlg.Filter = "*.xlsx|*.xlsx";
            if (dlg.ShowDialog() != true) return;

            var saveFileName = dlg.FileName;

            var report = new ReportByIdentifier();
            report.DoReport(itemsSource, saveFileName);
            // Opens the saved file with the program the system associates with .xlsx.
            Process.Start(saveFileName);
        }
    }
}
