/*
 * Lists the documents marked as deleted for one document type and lets the user restore the
 * selected ones, delete the selected ones for good, or empty the whole trash. The caller builds
 * the window with a type and a caption and must call LoadData before the buttons are used, since
 * clearing reads the loaded list directly. Each action asks for confirmation, shows a busy
 * indicator while it awaits the Context operation, and then reloads.
 * IsNeedRefreshDocumentsMananger tells the caller that its own document list is now out of date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;

namespace DALRETRO
{
    public partial class TrashWindow : DXWindow
    {
        /// <summary>
        /// Rows from the last LoadData call and the grid's items source. BClear_Click reads Count
        /// without a null check, so LoadData must have run for FormatDTDocument first.
        /// </summary>
        private List<DocumentInfoView> listDocumentInfo;

        //------------------------------------------------------------------------------
        public TrashWindow(DocType docType, string caption)
        {
            InitializeComponent();
            DocType = docType;
            txtCaption.Text = "Удаленные документы: " + caption;
        }


        //------------------------------------------------------------------------------
        private DocType DocType { get; set; }


        //------------------------------------------------------------------------------
        public bool IsNeedRefreshDocumentsMananger { get; set; }


        //------------------------------------------------------------------------------
        public void LoadData()
        {
            // Only FormatDTDocument loads anything. For any other type the grid is given the
            // previous list again, which is null on the first call.
            if (DocType == DocType.FormatDTDocument)
            {
                // Takes headers flagged IsDeleted but leaves out the ChangeFreeStore and
                // Acceptance types. Those rows never show in the trash, so clearing never passes
                // them on either.
                listDocumentInfo = Context.AllFormatDTs(d => d.DocHeader.IsDeleted && d.DocHeader.DocTypeInt != (int)DocType.ChangeFreeStore && d.DocHeader.DocTypeInt != (int)DocType.Acceptance).Select(x => new DocumentInfoView(x)).ToList();
            }

            gridFormatDT.ItemsSource = listDocumentInfo;
        }


        //------------------------------------------------------------------------------
        private async void BRecovery_Click(object sender, RoutedEventArgs e)
        {
            var selected = GetSelectedDocs();
            if (selected.Count > 0)
            {
                if (MessageBox.Show(this, "Восстановить выбранные документы?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The flag is set before the await, so the caller is told to refresh even if
                    // the operation throws.
                    IsNeedRefreshDocumentsMananger = true;
                    busyDecoratorControl.IsActive = true;
                    Cursor = Cursors.Wait;
                    // The finally block restores the cursor and hides the busy decorator even on
                    // failure. The reload below runs only when the call completes.
                    try
                    {
                        await Context.RecoverDocumentsFromTrashAsync(selected.Select(x => x.Document).ToList(), DocType);
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                        busyDecoratorControl.IsActive = false;
                    }

                    LoadData();
                }
                // Counted whenever rows were selected, including when the user answered No.
                Metrics.Inc("dalretro_recover_from_trash");
            }
        }


        //------------------------------------------------------------------------------
        private async void BDelete_Click(object sender, RoutedEventArgs e)
        {
            var selected = GetSelectedDocs();
            // With nothing selected the method does nothing: no prompt and no metric.
            if (selected.Count > 0)
            {
                if (MessageBox.Show(this, "Вы действительно хотите удалить выбранные документы?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    IsNeedRefreshDocumentsMananger = true;
                    busyDecoratorControl.IsActive = true;
                    Cursor = Cursors.Wait;
                    try
                    {
                        await Context.DeleteDocumentsFromDbAsync(selected.ConvertAll(x => x.Document), DocType);
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                        busyDecoratorControl.IsActive = false;
                    }

                    LoadData();
                }
                Metrics.Inc("dalretro_delete_from_trash");
            }
        }


        //------------------------------------------------------------------------------
        private async void BClear_Click(object sender, RoutedEventArgs e)
        {
            // An empty trash skips the prompt and the metric.
            if (listDocumentInfo.Count > 0)
            {
                if (MessageBox.Show(this, "Вы действительно хотите очистить корзину?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    IsNeedRefreshDocumentsMananger = true;
                    busyDecoratorControl.IsActive = true;
                    Cursor = Cursors.Wait;
                    try
                    {
                        // Passes every loaded row, not just the selected ones, so rows hidden by a
                        // grid filter are deleted too.
                        await Context.DeleteDocumentsFromDbAsync(listDocumentInfo.ConvertAll(x => x.Document), DocType);
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                        busyDecoratorControl.IsActive = false;
                    }

                    LoadData();
                }
                Metrics.Inc("dalretro_delete_all_from_trash");
            }
        }


        //------------------------------------------------------------------------------
        private GridControl GetActiveGrid()
        {
            // Only FormatDTDocument maps to a grid. Any other type makes selection lookups throw.
            if (DocType == DocType.FormatDTDocument)
            {
                return gridFormatDT;
            }

            throw new Exception("Неопределен тип документа.");
        }


        //------------------------------------------------------------------------------
        private TableView GetActiveView()
        {
            // The cast requires the grid's view to be a TableView.
            return (TableView)GetActiveGrid().View;
        }


        //------------------------------------------------------------------------------
        private List<DocumentInfoView> GetSelectedDocs()
        {
            var tableView = GetActiveView();

            // A null or empty selection becomes a new empty list, so callers only need to test
            // Count.
            if (tableView.SelectedRows != null && tableView.SelectedRows.Count > 0)
            {
                return tableView.SelectedRows.Cast<DocumentInfoView>().ToList();
            }

            return new List<DocumentInfoView>();
        }
    }
}
