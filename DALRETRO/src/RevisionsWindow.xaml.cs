/*
 * Lists the cloud revisions of one document and lets the user pick one to restore. Revisions are
 * fetched on a worker thread when the window loads or Refresh is pressed, then handed back to the
 * UI thread to fill the grid. A double-click on a row goes through the same confirmation as the
 * Restore button. A confirmed choice is left in Revision, with DialogResult true, for the caller
 * to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Cloud;
using Sector.Cloud.Models;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для RevisionsWindow.xaml
    /// </summary>
    public partial class RevisionsWindow : DXWindow
    {
        private readonly Guid docId;

        public RevisionsWindow(Guid docId)
        {            
            this.docId = docId;
            InitializeComponent();
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
        }

        public Revision Revision { get; set; }

        private void bRestore_Click(object sender, RoutedEventArgs e)
        {
            if (DXMessageBox.Show(this, "При восстановлении документа из облачного хранилища, все несохраненные изменения в текущем документе будут потеряны. Продолжить восстановление?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Takes the Revision behind the focused row; setting DialogResult also closes the
                // dialog.
                Revision = ((RevItem)view.FocusedRow).Revision;
                DialogResult = true;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadRevisions();
        }

        private void LoadRevisions()
        {
            // The busy indicator stays on until the dispatcher callback below clears it, whether
            // or not the request succeeded.
            busyDecoratorControl.IsActive = true;

            Task.Factory.StartNew(() =>
            {
                var revisionsResponse = CloudManager.GetRevisions(docId);

                // A failed response yields an empty list, so the grid is cleared rather than left
                // showing older rows.
                List<RevItem> items = revisionsResponse.ResultCode == ResultCode.Ok ? revisionsResponse.Result.Select(a => new RevItem(a)).ToList() : new List<RevItem>();

                // The grid, the indicator and the error window are UI objects, so they are touched
                // only on the dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    grid.ItemsSource = items;
                    busyDecoratorControl.IsActive = false;
                    if (revisionsResponse.ResultCode != ResultCode.Ok)
                    {
                        string message = $"Невозможно запросить версии документа из облачного хранилища. Произошла ошибка.";
                        CloudErrorWindow.Show(this, message, revisionsResponse.ErrorMessage, true);
                    }
                }));
            });
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Clicks on the scrollbar or on empty space don't count; only a hit on an actual row
            // triggers restore.
            var hitInfo = ((TableView)grid.View).CalcHitInfo(e.OriginalSource as DependencyObject);
            if (hitInfo != null)
                if (hitInfo.HitTest != TableViewHitTest.Scrollbar && hitInfo.HitTest != TableViewHitTest.None)
                {
                    if (grid.GetRow(hitInfo.RowHandle) != null)
                    {
                        bRestore_Click(null, null);
                    }
                }
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadRevisions();
        }
    }

    /// <summary>
    /// Wraps a Revision for grid display; each column is computed from the revision every time it
    /// is read.
    /// </summary>
    class RevItem
    {
        public RevItem(Revision revision)
        {
            Revision = revision;
        }
        public Revision Revision { get; set; }
        public String Version => AppServices.Utils.DateTimeHelper.DateTimeToLocalString(Revision.EventDate, Revision.Version);
        public Int32 WorkPlace => Revision.WorkPlace;
        public String RevisionComment => Revision.Comment;
    }
}
