/*
 * Dialog that lists a document's revisions from cloud storage and lets the user pick one to
 * restore. Revisions load on a background task when the window opens or Refresh is clicked, are
 * wrapped in RevItem rows and bound to the grid on the UI thread, with an error window if the
 * request failed. Restore, by button or by double-clicking a row, asks for confirmation, stores
 * the focused row's revision in Revision and sets DialogResult true, so the caller reads Revision
 * only after a true result.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices.Utils;
using DALRETRO.AppServices.Vsklad.CloudModels;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Helpers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO.Vsklad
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
            WindowHelper.SetSmallIcon(this);
        }

        public RevisionDescription Revision { get; set; }

        private void bRestore_Click(object sender, RoutedEventArgs e)
        {
            // Restoring discards unsaved edits, so the user must confirm before a revision is
            // selected.
            if (DXMessageBox.Show(this, "При восстановлении документа из облачного хранилища, все несохраненные изменения в текущем документе будут потеряны. Продолжить восстановление?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Nothing is restored when no row is focused, for example when the grid is empty.
                var item = view.FocusedRow as RevItem;
                if (item == null)
                    return;
                Revision = item.RevisionDescription;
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
            // The busy indicator stays on until the UI-thread callback below clears it.
            busyDecoratorControl.IsActive = true;
            System.Threading.Tasks.Task.Factory.StartNew(
            new Action(() =>
            {
                var cloudError = new CloudErrorInfo();
                // Failures are reported through cloudError, which is checked only after the grid
                // has been filled.
                var revisions = DocumentsManagerContext.GetRevisions(this.docId, cloudError);
                var itemSource = revisions.Select(a => new RevItem(a)).ToList();
                // Grid and indicator belong to the UI thread, so the update is posted to the
                // Dispatcher at ApplicationIdle priority.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    grid.ItemsSource = itemSource;
                    busyDecoratorControl.IsActive = false;
                    if (cloudError.IsError)
                    {
                        // A response error gets the message about connection or service
                        // availability; any other error gets the generic message.
                        var message = cloudError.IsResponseError ? "Во время запроса версий документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно недоступен. Попробуйте позже." : "Невозможно запросить версии документа из облачного хранилища. Произошла ошибка.";
                        CloudErrorWindow.Show(this, message, cloudError.Message, cloudError.IsResponseError);
                    }
                }));
            }));
        }

        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on a data row restores; the filter button, the empty area and
            // positions without a row are ignored, and bRestore_Click gets null arguments because
            // it uses neither.
            TableViewHitInfo hi = ((TableView)grid.View).CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hi != null && hi.HitTest != TableViewHitTest.ColumnFilterButton && 
                hi.HitTest != TableViewHitTest.FixedNoneDataArea && grid.GetRow(hi.RowHandle) != null)
                bRestore_Click(null, null);
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadRevisions();
        }

    }
    /// <summary>
    /// Grid row wrapper that exposes revision fields as flat properties for the columns while
    /// keeping the original description for Restore.
    /// </summary>
    class RevItem
    {

        public RevItem(RevisionDescription revisionDescription)
        {
            RevisionDescription = revisionDescription;
        }

        public RevisionDescription RevisionDescription { get;  set; }


        /// <summary>
        /// The version text is built from the revision date and its number by DateTimeHelper.
        /// </summary>
        public string Version => DateTimeHelper.DateTimeToLocalString(RevisionDescription.RevisionDate, RevisionDescription.Num);
        public int WorkPlace => RevisionDescription.WorkPlace;
        public String RevisionComment => RevisionDescription.RevisionComment;

    }
}
