/*
 * Searches the registry by declaration number and/or identifier and shows the results in a master
 * grid, with a details grid for the focused row. Each search stores its result list in a field and
 * binds it to the grid; the grid's item source is what the report export later reads. The details
 * grid is rebuilt from the focused result whenever the focus or the sum-expenses checkbox changes.
 * A separate button checks the whole registry for duplicate receipts and shows any it finds in a
 * modal child window.
 */
namespace DALRETRO
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using AppServices;
    using AppServices.FSRegistry;
    using AppServices.Reports.FS.ReportIdentifier;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Core;
    using Helpers;
    using Microsoft.Win32;
    /// <summary>
    /// Interaction logic for FSFindByIdentifierWindow.xaml.
    /// </summary>
    public partial class FSFindByIdentifierWindow
    {
        /// <summary>
        /// Result of the last search, replaced on every successful call to bFind_Click and bound as
        /// the master grid's items.
        /// </summary>
        private List<FSSearchResultItem> searchResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="FSFindByIdentifierWindow" /> class.
        /// </summary>
        public FSFindByIdentifierWindow()
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.eNumDT.Focus();
        }

        private void bFind_Click(object sender, RoutedEventArgs e)
        {
            // Either field alone is enough to search; only both being empty is rejected.
            if (string.IsNullOrEmpty(this.eNumDT.Text) && string.IsNullOrEmpty(this.eIdentifier.Text))
            {
                MessageBox.Show(this, "Введите номер ДТ или идентификатор.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            this.Cursor = Cursors.Wait;
            try
            {
                // An empty delegate dispatched at Background priority lets higher-priority UI
                // work, such as rendering the wait cursor, run before the search blocks the UI
                // thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                this.searchResult = FSRegistryContext.SearchByIdentifier(this.eNumDT.Text, this.eIdentifier.Text);
            }
            finally
            {
                // Restores the cursor even if the search throws; the exception then skips the grid
                // update below.
                this.Cursor = Cursors.Arrow;
            }

            this.grid.ItemsSource = this.searchResult;

            if (this.searchResult.Count == 0)
            {
                MessageBox.Show(this, "По выбранным критериям ничего не найдено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Pressing Enter in the identifier box runs the same search as the Find button.
        /// </summary>
        private void eIdentifier_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The click handler ignores its sender and event arguments, so passing null is
                // enough.
                this.bFind_Click(null, null);
            }
        }

        private void View_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            this.SetDetails();
        }

        private void SetDetails()
        {
            // With no focused row, or a row of another type, the details grid keeps whatever it
            // showed before.
            if (!(this.view.FocusedRow is FSSearchResultItem current))
            {
                return;
            }

            // IsChecked is a nullable bool, so an indeterminate checkbox counts as unchecked and
            // shows the ungrouped details.
            this.gridDetails.ItemsSource = this.chkSumExpenses.IsChecked == true ? current.DetailGroups : current.Details;
        }

        private void BCheckRegistry_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            List<FSDuplicateReceipt> list;
            try
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
                list = FSRegistryContext.CheckDuplicateReceipts();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }

            if (list.Count == 0)
            {
                MessageBox.Show(this, "Ошибок не найдено.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Duplicates are only shown when at least one was found; the child window is modal and
            // owned by this one.
            var wnd = new FSDuplicateReceiptsWindow { Owner = this };
            wnd.grid.ItemsSource = list;
            wnd.ShowDialog();
        }

        private void ChkSumExpenses_Checked(object sender, RoutedEventArgs e)
        {
            this.SetDetails();
        }

        private void ChkSumExpenses_Unchecked(object sender, RoutedEventArgs e)
        {
            this.SetDetails();
        }

        private void bReport_Click(object sender, RoutedEventArgs e)
        {
            // Before any search the grid has no item source and export is refused; after a search
            // with no hits the empty list is still exported.
            List<FSSearchResultItem> items = this.grid.ItemsSource as List<FSSearchResultItem>;
            if (items == null)
            {
                MessageBox.Show(this, "Нет данных для экспорта.", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            SaveFileDialog sfd = new SaveFileDialog();
            // The default name carries the current time down to seconds, so repeated exports get
            // distinct suggestions.
            sfd.FileName = $"Отчет_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}";
            sfd.Filter = "*.xlsx|*.xlsx";
            if (sfd.ShowDialog() == true)
            {
                string fileName = sfd.FileName;

                new ReportByIdentifier().DoReport(items, fileName);

                // Opens the saved workbook right after it is written.
                System.Diagnostics.Process.Start(fileName);
            }
        }
    }
}
