/*
 * Shows the documents in the trash and lets the user restore selected ones, permanently delete
 * selected ones, or clear the whole trash. The grid shows only import declarations, but clearing
 * walks the full list from DocumentsManagerContext. Each action asks for confirmation, raises
 * IsNeedRefreshDocumentsMananger and shows a wait cursor. It then processes the documents one at a
 * time, each with a fresh CloudErrorInfo, and stops at the first cloud error, which it reports
 * through CloudErrorWindow. Every finished or aborted action ends with LoadData, so the grid
 * reflects what is still in the trash.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO.Vsklad
{
    /// <summary>
    /// Логика взаимодействия для TrashWindow.xaml
    /// </summary>
    public partial class TrashWindow : DXWindow
    {
        /// <summary>
        /// LoadData runs only after InitializeComponent, because it binds to gridDTDocs, which
        /// InitializeComponent creates, so the grid is filled before the window is shown.
        /// </summary>
        public TrashWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            LoadData();
        }

        #region Public properties

        /// <summary>
        /// Becomes true as soon as the user confirms a restore, delete or clear, before any
        /// document is processed, so it is true even when the first cloud call fails; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool IsNeedRefreshDocumentsMananger { get; set; }

        #endregion

        #region Private properties

        /// <summary>
        /// Full trash contents from the last LoadData; BClear_Click iterates this list, not the
        /// grid.
        /// </summary>
        private List<DocInfo>  listDocs;
        /// <summary>
        /// Subset of listDocs that is bound to the grid, so grid selections are always drawn from
        /// it.
        /// </summary>
        private List<DocInfo> listDT;

        #endregion

        /// <summary>
        /// Replaces both lists and rebinds the grid from a fresh trash query, dropping any current
        /// selection.
        /// </summary>
        public void LoadData()
        {        
            listDocs = DocumentsManagerContext.GetDocsFromTrash();
            // Only import declarations are shown in the grid, but listDocs keeps every
            // document returned from the trash, so BClear_Click acts on hidden types as well.
            listDT = listDocs.Where(a => (a.DocumentType == DocumentType.Import)).ToList();

            gridDTDocs.ItemsSource = listDT;
        }

        private void gridDTDocs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void BRecovery_Click(object sender, RoutedEventArgs e)
        {
            var seletedDocs = GetSelectedDocs();

            // With nothing selected no prompt appears and nothing happens, because the Count check
            // runs before the message box.
            if (seletedDocs.Count > 0 && MessageBox.Show(this, "Восстановить выбранные документы?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                IsNeedRefreshDocumentsMananger = true;

                Cursor = Cursors.Wait;
                ThreadUtils.ProcessMessage();

                try
                {
                    foreach (var doc in seletedDocs)
                    {
                        // A new CloudErrorInfo per document keeps one document's error from being
                        // seen as the next one's.
                        var cloudErrorInfo = new CloudErrorInfo();
                        DocumentsManagerContext.RecoveryDocumentFromTrash(doc.ID, cloudErrorInfo);

                        // The first error ends the loop: with three selected and a failure on the
                        // second, the first stays restored and the third is never attempted.
                        if (cloudErrorInfo.IsError)
                        {
                            // The cursor is reset before the modal error window opens, since the
                            // finally block only runs after that window is closed.
                            Cursor = Cursors.Arrow;

                            // IsResponseError picks the caption: true gives a plain failure
                            // message, false suggests a missing connection or an unavailable
                            // service.
                            var caption = cloudErrorInfo.IsResponseError ? "Невозможно восстановить документ в облачном хранилище. Произошла ошибка." : "Во время восстановления документа в облачном хранилище произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                            CloudErrorWindow.Show(DALRETRO.Helpers.WindowHelper.GetWindow(this), caption, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError); 

                            // The early return skips the LoadData at the end of the method, so the
                            // grid is reloaded here to drop the documents already restored.
                            LoadData();

                            return;
                        }
                    }
                }
                finally
                {
                    Cursor = Cursors.Arrow;
                }


                LoadData();
            }
        }

        private void BDelete_Click(object sender, RoutedEventArgs e)
        {
            var seletedDocs = GetSelectedDocs();

            if(seletedDocs.Count > 0)
            {
                var sDelete = "Вы действительно хотите удалить выбранные документы?";
                // When cloud sync is enabled, the prompt warns that the documents will also be
                // removed from cloud storage.
                if (DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.VskladSettings.SyncCloudEnabled)
                    sDelete = "Выбранные документы будут удалены из облачного хранилища. Вы действительно хотите продолжить?";

                if (MessageBox.Show(this, sDelete, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    IsNeedRefreshDocumentsMananger = true;

                    Cursor = Cursors.Wait;
                    ThreadUtils.ProcessMessage();

                    try
                    {
                        // Same stop-at-first-error rule as restore: documents deleted before the
                        // failing one stay deleted.
                        foreach (var doc in seletedDocs)
                        {
                            var cloudErrorInfo = new CloudErrorInfo();
                            DocumentsManagerContext.DeleteDocumentFromTrash(doc.ID, cloudErrorInfo);

                            if(cloudErrorInfo.IsError)
                            {
                                Cursor = Cursors.Arrow;

                                var caption = cloudErrorInfo.IsResponseError ? "Невозможно удалить документ из облачного хранилища. Произошла ошибка." : "Во время удаления документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                                CloudErrorWindow.Show(DALRETRO.Helpers.WindowHelper.GetWindow(this), caption, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);

                                LoadData();

                                return;
                            }
                        }
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                    }

                    LoadData();
                }
            }
        }

        private void BClear_Click(object sender, RoutedEventArgs e)
        {
            // The check uses listDocs, so the prompt appears whenever the trash holds any
            // document, even if the grid is empty.
            if (listDocs.Count > 0)
            {
                var sDelete = "Вы действительно хотите очистить корзину?";
                if (DALRETRO.AppServices.Context.SessionManager.UserSettingsManager.VskladSettings.SyncCloudEnabled)
                    sDelete = "Документы будут удалены из облачного хранилища. Вы действительно хотите очистить корзину?";

                if (MessageBox.Show(this, sDelete, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    IsNeedRefreshDocumentsMananger = true;

                    Cursor = Cursors.Wait;
                    ThreadUtils.ProcessMessage();

                    try
                    {
                        // Deletion walks the list captured by the last LoadData, not a fresh
                        // query.
                        foreach (var doc in listDocs)
                        {
                            var cloudErrorInfo = new CloudErrorInfo();
                            DocumentsManagerContext.DeleteDocumentFromTrash(doc.ID, cloudErrorInfo);

                            if (cloudErrorInfo.IsError)
                            {
                                Cursor = Cursors.Arrow;

                                var caption = cloudErrorInfo.IsResponseError ? "Невозможно удалить документ из облачного хранилища. Произошла ошибка." : "Во время удаления документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                                CloudErrorWindow.Show(DALRETRO.Helpers.WindowHelper.GetWindow(this), caption, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);

                                LoadData();

                                return;
                            }
                        }
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                    }

                    LoadData();
                }
            }
        }

        #region Support functions

        /// <summary>
        /// There is only one grid, so the active grid is always gridDTDocs.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl GetActiveGrid()
        {
            return gridDTDocs;
        }

        private DevExpress.Xpf.Grid.TableView GetActiveView()
        {
            // The grid's View must be a TableView; any other view type makes this cast throw
            // InvalidCastException.
            return (DevExpress.Xpf.Grid.TableView)GetActiveGrid().View;
        }

        /// <summary>
        /// Returns an empty list instead of null when the view reports no selection, so callers
        /// only need to test Count.
        /// </summary>
        private List<DALRETRO.AppServices.Vsklad.DocumentsManager.DocInfo> GetSelectedDocs()
        {
            var view = GetActiveView();
            if (view.SelectedRows != null && view.SelectedRows.Count > 0)
                return view.SelectedRows.Cast<DALRETRO.AppServices.Vsklad.DocumentsManager.DocInfo>().ToList();
            else
                return new List<DALRETRO.AppServices.Vsklad.DocumentsManager.DocInfo>();
        }

        #endregion
    }
}
