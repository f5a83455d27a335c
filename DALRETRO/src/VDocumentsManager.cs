/*
 * Wires the document manager's grids, toolbar buttons and context menus to shared operations, with
 * one tab per document kind. Each toolbar click handler forwards to an OnButton… method. On the
 * all-documents tab, the handler instead picks the method by the runtime type of SelectedDocument.
 * Each context-menu handler calls the matching toolbar handler with null arguments, so both entry
 * points run the same code. Focus changes call Refresh…Buttons methods, which enable actions from
 * the focused row, the selection and license flags. Filter changes recount visible data rows
 * through GetRowCount, double-clicks on a data row act like the Open button, and some tabs export
 * their view to an .xlsx file.
 */
using System;
using System.CodeDom;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VDocumentsManager.xaml
    /// </summary>
    public partial class VDocumentsManager : UserControl
    {
        /// <summary>
        /// Sets the FS expense toolbar and context menu from the grid state. Open needs only a
        /// focused row, while Copy and Delete need a focused row and IsAllowSS. For example, with a
        /// row focused and IsAllowSS false, Open is enabled and Copy and Delete are disabled. With
        /// no row focused, all six items are disabled whatever the license says.
        /// </summary>
        private void RefreshFSExpenseButtons()
        {
            // FocusedRow is null when no data row has focus, such as in an empty list, so every
            // action here starts disabled in that case.
            bFSExpenseOpen.IsEnabled = viewFSExpense.FocusedRow != null;
            bFSExpenseCreateCopy.IsEnabled = viewFSExpense.FocusedRow != null;
            // This second assignment runs only when the first one left the button enabled, so the
            // license flag can switch the button off but never on. The result is the logical AND
            // of "row focused" and IsAllowSS.
            if (bFSExpenseCreateCopy.IsEnabled)
                bFSExpenseCreateCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            // Delete uses the same two-step rule as Copy: focus first, then the license flag.
            bFSExpenseDelete.IsEnabled = viewFSExpense.FocusedRow != null;
            if (bFSExpenseDelete.IsEnabled)
                bFSExpenseDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;


            // The context menu items repeat the toolbar rules one for one, so a rule changed for a
            // button has to be changed for its menu item too, or the two entry points will
            // disagree.
            menuItemFSExpenseOpen.IsEnabled = viewFSExpense.FocusedRow != null;
            menuItemFSExpenseCopy.IsEnabled = viewFSExpense.FocusedRow != null;
            if (menuItemFSExpenseCopy.IsEnabled)
                menuItemFSExpenseCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            menuItemFSExpenseDelete.IsEnabled = viewFSExpense.FocusedRow != null;
            if (menuItemFSExpenseDelete.IsEnabled)
                menuItemFSExpenseDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
        }




        /// <summary>
        /// Applies the same focus and license rules as the FS expense tab. It adds an unpool action
        /// whose button and menu item follow the selection rather than the focused row.
        /// </summary>
        private void RefreshCSReceiptButtons()
        {
            // Unpool reads SelectedRows, so it is enabled as soon as one or more rows are selected
            // and disabled at a count of zero. The license flag is not consulted for it.
            bCSReceiptUnpol.IsEnabled = viewCSReceipt.SelectedRows.Count > 0;

            menuItemCSReceiptUnppol.IsEnabled = viewCSReceipt.SelectedRows.Count > 0;


            // From here on the rules follow the focused row: Open needs only focus, while Copy and
            // Delete also need IsAllowSS.
            bCSReceiptOpen.IsEnabled = viewCSReceipt.FocusedRow != null;
            bCSReceiptCreateCopy.IsEnabled = viewCSReceipt.FocusedRow != null;
            if (bCSReceiptCreateCopy.IsEnabled)
                bCSReceiptCreateCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            bCSReceiptDelete.IsEnabled = viewCSReceipt.FocusedRow != null;

            if (bCSReceiptDelete.IsEnabled)
                bCSReceiptDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;

            // The menu items mirror the toolbar buttons above, item for item, including the
            // two-step license check.
            menuItemCSReceiptOpen.IsEnabled = viewCSReceipt.FocusedRow != null;
            menuItemCSReceiptCopy.IsEnabled = viewCSReceipt.FocusedRow != null;
            if (menuItemCSReceiptCopy.IsEnabled)
                menuItemCSReceiptCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            menuItemCSReceiptDelete.IsEnabled = viewCSReceipt.FocusedRow != null;
            if (menuItemCSReceiptDelete.IsEnabled)
                menuItemCSReceiptDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
        }


        /// <summary>
        /// Applies to the CS expense grid the same rules RefreshCSReceiptButtons applies to
        /// receipts. Unpool follows the selection count, Open follows focus, and Copy and Delete
        /// follow focus and IsAllowSS. For example, with three rows selected, one of them focused,
        /// and IsAllowSS false, Unpool and Open are enabled while Copy and Delete are disabled.
        /// </summary>
        private void RefreshCSExpenseButtons()
        {
            // Selection count decides unpool even when no row is focused, so unpool can be enabled
            // while Open is not.
            bCSExpenseUnpol.IsEnabled = viewCSExpense.SelectedRows.Count > 0;

            menuItemCSExpenseUnpool.IsEnabled = viewCSExpense.SelectedRows.Count > 0;


            // Each focus-dependent item is recomputed on every call, so calling this method
            // repeatedly is harmless and always reflects the latest focus and license state.
            bCSExpenseOpen.IsEnabled = viewCSExpense.FocusedRow != null;
            bCSExpenseCreateCopy.IsEnabled = viewCSExpense.FocusedRow != null;
            if (bCSExpenseCreateCopy.IsEnabled)
                bCSExpenseCreateCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            bCSExpenseDelete.IsEnabled = viewCSExpense.FocusedRow != null;

            if (bCSExpenseDelete.IsEnabled)
                bCSExpenseDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;

            menuItemCSExpenseOpen.IsEnabled = viewCSExpense.FocusedRow != null;
            menuItemCSExpenseCopy.IsEnabled = viewCSExpense.FocusedRow != null;
            if (menuItemCSExpenseCopy.IsEnabled)
                menuItemCSExpenseCopy.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
            menuItemCSExpenseDelete.IsEnabled = viewCSExpense.FocusedRow != null;
            if (menuItemCSExpenseDelete.IsEnabled)
                menuItemCSExpenseDelete.IsEnabled = Info.LicContext.LicenseData.IsAllowSS;
        }









        /// <summary>
        /// Focus-change handlers only re-run the enable rules of their own tab. Each tab's rules
        /// live in one Refresh…Buttons method, so every focus change on that tab produces the same
        /// button states.
        /// </summary>
        private void viewSpecification_FocusedRowChanged_1(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshSpecificationButtons();
        }

        private void viewFormatDT_FocusedRowChanged_1(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshFormatDTButtons();
        }

        /// <summary>
        /// Hit-tests the element where the mouse event started and opens the document only when the
        /// click lands on a data row. Header cells and the header panel are excluded, and GetRow
        /// must return a row for the hit handle, so double-clicking a column caption does not
        /// trigger Open.
        /// </summary>
        private void gridAllDocuments_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = viewAllDocuments.CalcHitInfo((DependencyObject)e.OriginalSource);
            // All three conditions must hold. hitInfo is checked first so its members are never
            // read when the hit test returns nothing. The Open handler gets null for sender and
            // event data because it reads neither.
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                gridAllDocuments.GetRow(hitInfo.RowHandle) != null)
                bAllDocumentsOpen_Click_1(null, null);
        }

        /// <summary>
        /// Keeps the all-documents buttons in step with the focused row.
        /// </summary>
        private void viewAllDocuments_FocusedRowChanged_1(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshAllDocumentsButtons();
        }

        /// <summary>
        /// The refresh buttons on the all-documents, specification, FormatDT, nomenclature, express
        /// DT, purchase invoice, PT and expense invoice tabs all call the same
        /// OnButtonRefreshClick, so they behave identically whichever tab they sit on.
        /// </summary>
        private void bAllDocumentsRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// The all-documents grid mixes document kinds, so the copy action is chosen by the runtime
        /// type of SelectedDocument. A Specification goes to the specification copy path and a
        /// FormatDt to the FormatDT copy path. Any other value, including null, fails both type
        /// tests and reaches the throw. This handler does not catch that exception.
        /// </summary>
        private void bAllDocumentsCreateCopy_Click_1(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument is Specification)
            {
                OnButtonCreateCopySpecificationClick();
            }
            else if (SelectedDocument is FormatDt)
            {
                OnButtonCreateCopyFormatDTClick();
            }
            else
            {
                // A new document kind shown in the all-documents grid needs a branch here, in the
                // Open handler and in the Delete handler, or selecting it will reach this throw.
                throw new Exception("Неопределен тип документа.");
            }
        }

        /// <summary>
        /// Uses the same type dispatch as Copy. The double-click handler and the context menu call
        /// this with null arguments, so it relies only on SelectedDocument and never on sender or
        /// e.
        /// </summary>
        private void bAllDocumentsOpen_Click_1(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument is Specification)
            {
                OnButtonOpenSpecificationClick();
            }
            else if (SelectedDocument is FormatDt)
            {
                OnButtonOpenFormatDTClick();
            }
            else
            {
                throw new Exception("Неопределен тип документа.");
            }
        }


        /// <summary>
        /// This is the third copy of the type dispatch. Copy, Open and Delete must list the same
        /// document kinds for the all-documents tab to behave consistently.
        /// </summary>
        private void bAllDocumentsDelete_Click_1(object sender, RoutedEventArgs e)
        {
            if (SelectedDocument is Specification)
            {
                OnButtonDeleteSpecificationClick();
            }
            else if (SelectedDocument is FormatDt)
            {
                OnButtonDeleteFormatDTClick();
            }
            else
            {
                throw new Exception("Неопределен тип документа.");
            }
        }

        /// <summary>
        /// Applies the all-documents hit-test guard to the specification view. It opens through the
        /// specification Open handler directly rather than through the type dispatch.
        /// </summary>
        private void gridSpecifications_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = viewSpecification.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                gridSpecifications.GetRow(hitInfo.RowHandle) != null)
                bSpecificOpen_Click_1(null, null);
        }

        /// <summary>
        /// FormatDT version of the double-click guard. The hit info comes from viewFormatDT while
        /// the row check uses gridFormatDT, so the view and the grid must be the pair that shows
        /// the same rows.
        /// </summary>
        private void gridFormatDT_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = viewFormatDT.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                gridFormatDT.GetRow(hitInfo.RowHandle) != null)
                bFormatDTOpen_Click_1(null, null);
        }

        /// <summary>
        /// The all-documents tab, the specification tab and their menus all reach FormatDT creation
        /// through the same OnButtonFormatDTClick.
        /// </summary>
        private void bAllDocumentsFormatDT_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonFormatDTClick();
        }

        /// <summary>
        /// The specification and FormatDT tab buttons call their kind-specific operations directly,
        /// with no type check, unlike the all-documents buttons.
        /// </summary>
        private void bSpecificCreateCopy_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopySpecificationClick();
        }

        private void bSpecificOpen_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonOpenSpecificationClick();
        }
        private void bSpecificDelete_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteSpecificationClick();
        }
        private void bSpecificFormatDT_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonFormatDTClick();
        }

        /// <summary>
        /// The specification tab refresh goes through the shared OnButtonRefreshClick like the
        /// other tabs listed above.
        /// </summary>
        private void bSpecificRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        private void bFormatDTCreateCopy_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyFormatDTClick();
        }

        private void bFormatDTOpen_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonOpenFormatDTClick();
        }

        private void bFormatDTDelete_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteFormatDTClick();
        }

        private void bFormatDTRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// From here on, each context-menu handler only forwards to the toolbar handler of the same
        /// action with null arguments. Menu and toolbar therefore always take the same path, and a
        /// check added to a toolbar handler also covers its menu item.
        /// </summary>
        private void menuItemAllDocCopySpecification_Click_1(object sender, RoutedEventArgs e)
        {
            this.bAllDocumentsCreateCopy_Click_1(null, null);
        }

        private void menuItemAllDoOpen_Click_1(object sender, RoutedEventArgs e)
        {
            this.bAllDocumentsOpen_Click_1(null, null);
        }

        private void menuAllDoItemDelete_Click_1(object sender, RoutedEventArgs e)
        {
            this.bAllDocumentsDelete_Click_1(null, null);
        }

        private void menuItemAllDocFormatDT_Click_1(object sender, RoutedEventArgs e)
        {
            this.bAllDocumentsFormatDT_Click_1(null, null);
        }

        private void menuItemAllDocRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            this.bAllDocumentsRefresh_Click_1(null, null);
        }

        /// <summary>
        /// The specification tab menu mirrors its toolbar in the same way, including FormatDT
        /// creation and refresh.
        /// </summary>
        private void menuItemSpecCopySpecification_Click_1(object sender, RoutedEventArgs e)
        {
            this.bSpecificCreateCopy_Click_1(null, null);
        }

        private void menuItemSpecOpen_Click_1(object sender, RoutedEventArgs e)
        {
            this.bSpecificOpen_Click_1(null, null);
        }

        private void menuSpecItemDelete_Click_1(object sender, RoutedEventArgs e)
        {
            this.bSpecificDelete_Click_1(null, null);
        }

        private void menuItemSpecFormatDT_Click_1(object sender, RoutedEventArgs e)
        {
            this.bSpecificFormatDT_Click_1(null, null);
        }

        private void menuItemSpecRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            this.bSpecificRefresh_Click_1(null, null);
        }

        /// <summary>
        /// The FormatDT tab menu forwards to the FormatDT toolbar handlers, not to the
        /// all-documents ones, so no type dispatch happens here.
        /// </summary>
        private void menuItemFormatDTCopy_Click_1(object sender, RoutedEventArgs e)
        {
            this.bFormatDTCreateCopy_Click_1(null, null);
        }

        private void menuItemFormatDTOpen_Click_1(object sender, RoutedEventArgs e)
        {
            this.bFormatDTOpen_Click_1(null, null);
        }

        private void menuItemFormatDTDelete_Click_1(object sender, RoutedEventArgs e)
        {
            this.bFormatDTDelete_Click_1(null, null);
        }

        private void menuItemFormatDTRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            this.bFormatDTRefresh_Click_1(null, null);
        }

        private void viewAllDocuments_ShowGridMenu_1(object sender, GridMenuEventArgs e)
        {
        }

        /// <summary>
        /// Counts the data rows a grid currently shows. It walks every visible index, converts it
        /// to a row handle and skips group rows. For example, two expanded groups with three rows
        /// each give a VisibleRowCount of 8 and a result of 6. Rows inside a collapsed group have
        /// no visible index and are not counted, and an empty grid gives 0.
        /// </summary>
        private int GetRowCount(GridControl grid)
        {
            int i = 0;
            // Looping over visible indexes rather than the data source makes the count follow the
            // active filter and grouping.
            for (int row = 0; row < grid.VisibleRowCount; row++)
            {
                int handle = grid.GetRowHandleByVisibleIndex(row);
                // Group header rows take up visible indexes but are not documents, so their
                // handles are skipped.
                if (!grid.IsGroupRowHandle(handle))
                    i++;
            }
            return i;
        }

        /// <summary>
        /// Each UpdateCount… method writes one grid's GetRowCount result into its label as a
        /// decimal string, so 6 becomes "6". In this file they are called from the grids'
        /// FilterChanged handlers.
        /// </summary>
        private void UpdateCountAllDocuments()
        {
            this.textCountAllDcouments.Text = this.GetRowCount(this.gridAllDocuments).ToString();
        }

        private void UpdateCountSpecifications()
        {
            this.textCountSpecDcouments.Text = this.GetRowCount(this.gridSpecifications).ToString();
        }

        private void UpdateCountFormatDT()
        {
            this.textCountFormatDtDcouments.Text = this.GetRowCount(this.gridFormatDT).ToString();
        }

        /// <summary>
        /// The goods TS grid is counted the same way, so group rows are excluded here as well.
        /// </summary>
        private void UpdateCountGoodsTS()
        {
            this.textCountGoodsTSDcouments.Text = this.GetRowCount(this.gridGoodsTS).ToString();
        }

        private void UpdateCountNomenclature()
        {
            this.textCountNomenclatureDcouments.Text = this.GetRowCount(this.gridNomenclature).ToString();
        }

        private void UpdateCountExpressDT()
        {
            this.textCountExpressDTDcouments.Text = this.GetRowCount(this.gridExpressDT).ToString();
        }

        private void UpdateCountPurchaseInvoice()
        {
            this.textCountPurchaseInvoiceDcouments.Text = this.GetRowCount(this.gridPurchaseInvoice).ToString();
        }

        private void UpdateCountPurchaseInvoicePT()
        {
            this.textCountPurchaseInvoicePTDcouments.Text = this.GetRowCount(this.gridPurchaseInvoicePT).ToString();
        }

        private void UpdateCountExpenseInvoice()
        {
            this.textCountExpenseInvoiceDcouments.Text = this.GetRowCount(this.gridExpenseInvoice).ToString();
        }


        /// <summary>
        /// The FS and CS receipt and expense tabs each have their own counter and label, updated
        /// independently of one another.
        /// </summary>
        private void UpdateCountFSReceipt()
        {
            this.textCountFSReceiptDcouments.Text = this.GetRowCount(this.gridFSReceipt).ToString();
        }

        private void UpdateCountFSReceipt77()
        {
            this.textCountFSReceipt77Dcouments.Text = this.GetRowCount(this.gridFSReceipt77).ToString();
        }

        private void UpdateCountFSExpense()
        {
            this.textCountFSExpenseDcouments.Text = this.GetRowCount(this.gridFSExpense).ToString();
        }

        private void UpdateCountCSReceipt()
        {
            this.textCountCSReceiptDcouments.Text = this.GetRowCount(this.gridCSReceipt).ToString();
        }

        private void UpdateCountCSExpense()
        {
            this.textCountCSExpenseDcouments.Text = this.GetRowCount(this.gridCSExpense).ToString();
        }


        /// <summary>
        /// Recounts after each filter change so the label matches the rows the user can see rather
        /// than the full list.
        /// </summary>
        private void gridAllDocuments_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountAllDocuments();
        }

        private void gridSpecifications_FilterChanged_1(object sender, RoutedEventArgs e)
        {
            this.UpdateCountSpecifications();
        }

        private void gridFormatDT_FilterChanged_1(object sender, RoutedEventArgs e)
        {
            this.UpdateCountFormatDT();
        }

        /// <summary>
        /// Goods TS tab: copy, open and delete go to kind-specific operations. Refresh and Excel
        /// export below follow different rules from most tabs.
        /// </summary>
        private void bGoodsTSCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyGoodsTSClick();
        }

        private void bGoodsTSOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenGoodsTSClick();
        }

        private void bGoodsTSDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteGoodsTSClick();
        }

        /// <summary>
        /// Unlike the shared refresh buttons, goods TS refresh calls SyncGoodsTS, and only when
        /// IsAllowCC is set. Otherwise the click does nothing and shows no message.
        /// </summary>
        private void bGoodsTSRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (Info.LicContext.LicenseData.IsAllowCC)
            {
                SyncGoodsTS();
            }
        }

        /// <summary>
        /// Exports what viewGoodsTS currently shows through ExportToExcel.
        /// </summary>
        private void bGoodsTSExcel_Click(object sender, RoutedEventArgs e)
        {
            ExportToExcel(viewGoodsTS);
        }

        /// <summary>
        /// Asks for an .xlsx file name and writes the list there through the view's own export.
        /// </summary>
        private static void ExportToExcel(TableView view)
        {
            // The suggested file name is a fixed prefix plus the current local time as
            // yyyyMMdd_HHmmss, so exports made a second apart get different suggestions. The
            // filter offers only .xlsx.
            var dlg = new Microsoft.Win32.SaveFileDialog { FileName = $"Отчет_{DateTime.Now:yyyyMMdd_HHmmss}", Filter = "*.xlsx|*.xlsx" };
            // ShowDialog returns a nullable bool, so comparing with true treats both Cancel
            // (false) and no result (null) as no export. ExportToXlsx writes only after a file
            // name was chosen.
            if (dlg.ShowDialog() == true)
                view.ExportToXlsx(dlg.FileName);
        }

        /// <summary>
        /// Same header-and-row guard as the other grids, applied to the goods TS view and grid.
        /// </summary>
        private void gridGoodsTS_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewGoodsTS.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridGoodsTS.GetRow(hitInfo.RowHandle) != null)
                this.bGoodsTSOpen_Click(null, null);
        }

        private void gridGoodsTS_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountGoodsTS();
        }

        /// <summary>
        /// Re-applies the goods TS enable rules whenever focus moves.
        /// </summary>
        private void viewGoodsTS_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshGoodsTSButtons();
        }

        private void menuItemGoodsTSCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bGoodsTSCreateCopy_Click(null, null);
        }

        private void menuItemGoodsTSOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bGoodsTSOpen_Click(null, null);
        }

        private void menuItemGoodsTSDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bGoodsTSDelete_Click(null, null);
        }

        /// <summary>
        /// The menu refresh inherits the IsAllowCC condition because it calls the toolbar handler.
        /// </summary>
        private void menuItemGoodsTSRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bGoodsTSRefresh_Click(null, null);
        }

        /// <summary>
        /// Nomenclature tab: copy, open and delete go to their own operations, while refresh uses
        /// the shared OnButtonRefreshClick.
        /// </summary>
        private void bNomenclatureCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyNomenclatureClick();
        }

        private void bNomenclatureOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenNomenclatureClick();
        }

        private void bNomenclatureDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteNomenclatureClick();
        }
        private void bNomenclatureRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// Double-clicking a nomenclature data row opens it. Clicks on headers or outside any row
        /// are ignored.
        /// </summary>
        private void gridNomenclature_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewNomenclature.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridNomenclature.GetRow(hitInfo.RowHandle) != null)
                this.bNomenclatureOpen_Click(null, null);
        }

        private void gridNomenclature_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountNomenclature();
        }

        private void viewNomenclature_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshNomenclatureButtons();
        }

        private void menuItemNomenclatureCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bNomenclatureCreateCopy_Click(null, null);
        }

        private void menuItemNomenclatureOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bNomenclatureOpen_Click(null, null);
        }

        private void menuItemNomenclatureDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bNomenclatureDelete_Click(null, null);
        }

        private void menuItemNomenclatureRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bNomenclatureRefresh_Click(null, null);
        }

        /// <summary>
        /// The express DT tab follows the nomenclature pattern and adds Excel export of
        /// viewExpressDT.
        /// </summary>
        private void bExpressDTCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyExpressDTClick();
        }

        private void bExpressDTOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenExpressDTClick();
        }

        private void bExpressDTDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteExpressDTClick();
        }
        private void bExpressDTRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// The export covers the express DT view as currently filtered and sorted, through the
        /// shared ExportToExcel helper.
        /// </summary>
        private void bExpressDTExcel_Click(object sender, RoutedEventArgs e)
        {
            ExportToExcel(viewExpressDT);
        }

        private void gridExpressDT_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewExpressDT.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridExpressDT.GetRow(hitInfo.RowHandle) != null)
                this.bExpressDTOpen_Click(null, null);
        }

        private void gridExpressDT_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountExpressDT();
        }

        private void viewExpressDT_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshExpressDTButtons();
        }

        private void menuItemExpressDTCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bExpressDTCreateCopy_Click(null, null);
        }

        private void menuItemExpressDTOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bExpressDTOpen_Click(null, null);
        }

        private void menuItemExpressDTDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bExpressDTDelete_Click(null, null);
        }

        private void menuItemExpressDTRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bExpressDTRefresh_Click(null, null);
        }

        /// <summary>
        /// The purchase invoice copy button calls OnButtonCreatePurchaseInvoiceClick. The PT, FS
        /// and CS tabs below likewise wire their copy buttons to OnButtonCreate… methods.
        /// </summary>
        private void bPurchaseInvoiceCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreatePurchaseInvoiceClick();
        }

        private void bPurchaseInvoiceOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenPurchaseInvoiceClick();
        }

        private void bPurchaseInvoiceDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeletePurchaseInvoiceClick();
        }
        private void bPurchaseInvoiceRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// The hit test and the row lookup both use the purchase invoice view and grid, whatever
        /// the handler's own name says.
        /// </summary>
        private void gridPurchaseInvoiceDT_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewPurchaseInvoice.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridPurchaseInvoice.GetRow(hitInfo.RowHandle) != null)
                this.bPurchaseInvoiceOpen_Click(null, null);
        }

        /// <summary>
        /// Keeps the purchase invoice count label in step with the filter.
        /// </summary>
        private void gridPurchaseInvoiceDT_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountPurchaseInvoice();
        }

        private void viewPurchaseInvoice_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshPurchaseInvoiceButtons();
        }

        private void menuItemPurchaseInvoiceCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoiceCreateCopy_Click(null, null);
        }

        private void menuItemPurchaseInvoiceOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoiceOpen_Click(null, null);
        }

        private void menuItemPurchaseInvoiceDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoiceDelete_Click(null, null);
        }

        private void menuItemPurchaseInvoiceRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoiceRefresh_Click(null, null);
        }

        /// <summary>
        /// Expense invoice tab: copy, open and delete have their own operations, while refresh is
        /// shared.
        /// </summary>
        private void bExpenseInvoiceCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyExpenseInvoiceClick();
        }

        private void bExpenseInvoiceOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenExpenseInvoiceClick();
        }

        private void bExpenseInvoiceDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteExpenseInvoiceClick();
        }
        private void bExpenseInvoiceRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// Same double-click guard applied to the expense invoice view and grid.
        /// </summary>
        private void gridExpenseInvoice_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewExpenseInvoice.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridExpenseInvoice.GetRow(hitInfo.RowHandle) != null)
                this.bExpenseInvoiceOpen_Click(null, null);
        }

        private void gridExpenseInvoice_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountExpenseInvoice();
        }

        private void viewExpenseInvoice_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshExpenseInvoiceButtons();
        }

        private void menuItemExpenseInvoiceCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bExpenseInvoiceCreateCopy_Click(null, null);
        }

        private void menuItemExpenseInvoiceOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bExpenseInvoiceOpen_Click(null, null);
        }

        private void menuItemExpenseInvoiceDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bExpenseInvoiceDelete_Click(null, null);
        }

        private void menuItemExpenseInvoiceRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bExpenseInvoiceRefresh_Click(null, null);
        }

        /// <summary>
        /// The PT purchase invoice tab mirrors the purchase invoice tab with its own operations and
        /// counter.
        /// </summary>
        private void bPurchaseInvoicePTCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreatePurchaseInvoicePTClick();
        }

        private void bPurchaseInvoicePTOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenPurchaseInvoicePTClick();
        }

        private void bPurchaseInvoicePTDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeletePurchaseInvoicePTClick();
        }
        private void bPurchaseInvoicePTRefresh_Click(object sender, RoutedEventArgs e)
        {
            OnButtonRefreshClick();
        }

        /// <summary>
        /// Opens a PT document only for a double-click on an actual data row.
        /// </summary>
        private void gridPurchaseInvoicePT_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewPurchaseInvoicePT.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridPurchaseInvoicePT.GetRow(hitInfo.RowHandle) != null)
                this.bPurchaseInvoicePTOpen_Click(null, null);
        }

        private void gridPurchaseInvoicePT_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountPurchaseInvoicePT();
        }

        private void viewPurchaseInvoicePT_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshPurchaseInvoicePTButtons();
        }

        private void menuItemPurchaseInvoicePTCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoicePTCreateCopy_Click(null, null);
        }

        private void menuItemPurchaseInvoicePTOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoicePTOpen_Click(null, null);
        }

        private void menuItemPurchaseInvoicePTDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoicePTDelete_Click(null, null);
        }

        private void menuItemPurchaseInvoicePTRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bPurchaseInvoicePTRefresh_Click(null, null);
        }

        /// <summary>
        /// The FS receipt tab has create, open and delete, plus a merge action that forwards to
        /// OnButtonMergeFSReceiptWithDtClick.
        /// </summary>
        private void bFSReceiptCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateFSReceiptClick();
        }

        private void bFSReceiptOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenFSReceiptClick();
        }

        private void bFSReceiptDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteFSReceiptClick();
        }

        /// <summary>
        /// Merge has its own toolbar handler. RefreshFSReceiptButtons, not anything in this file,
        /// decides when it can be clicked.
        /// </summary>
        private void bFSReceiptMergeWithDt_Click(object sender, RoutedEventArgs e)
        {
            OnButtonMergeFSReceiptWithDtClick();
        }

        /// <summary>
        /// Same double-click guard applied to the FS receipt view and grid.
        /// </summary>
        private void gridFSReceipt_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewFSReceipt.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridFSReceipt.GetRow(hitInfo.RowHandle) != null)
                this.bFSReceiptOpen_Click(null, null);
        }

        private void gridFSReceipt_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountFSReceipt();
        }

        private void viewFSReceipt_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshFSReceiptButtons();
        }

        private void menuItemFSReceiptCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceiptCreateCopy_Click(null, null);
        }

        private void menuItemFSReceiptOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceiptOpen_Click(null, null);
        }

        private void menuItemFSReceiptDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceiptDelete_Click(null, null);
        }

        /// <summary>
        /// The FS receipt 77 tab keeps a grid, counter and operations separate from the plain FS
        /// receipt tab.
        /// </summary>
        private void bFSReceipt77CreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateFSReceipt77Click();
        }

        private void bFSReceipt77Open_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenFSReceipt77Click();
        }

        private void bFSReceipt77Delete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteFSReceipt77Click();
        }

        /// <summary>
        /// Double-click opens from the FS receipt 77 grid only when a data row was hit.
        /// </summary>
        private void gridFSReceipt77_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewFSReceipt77.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridFSReceipt77.GetRow(hitInfo.RowHandle) != null)
                this.bFSReceipt77Open_Click(null, null);
        }

        private void gridFSReceipt77_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountFSReceipt77();
        }

        private void viewFSReceipt77_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshFSReceipt77Buttons();
        }

        private void menuItemFSReceipt77Copy_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceipt77CreateCopy_Click(null, null);
        }

        private void menuItemFSReceipt77Open_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceipt77Open_Click(null, null);
        }

        private void menuItemFSReceipt77Delete_Click(object sender, RoutedEventArgs e)
        {
            this.bFSReceipt77Delete_Click(null, null);
        }

        /// <summary>
        /// The FS expense tab mirrors the FS receipt tab, including a merge action. Its enable
        /// rules are in RefreshFSExpenseButtons at the top of this file.
        /// </summary>
        private void bFSExpenseCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateFSExpenseClick();
        }

        private void bFSExpenseOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenFSExpenseClick();
        }

        private void bFSExpenseDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteFSExpenseClick();
        }

        /// <summary>
        /// This merge button is not touched by RefreshFSExpenseButtons, so its enabled state does
        /// not follow the focus and license rules applied there.
        /// </summary>
        private void bFSExpenseMergeWithDt_Click(object sender, RoutedEventArgs e)
        {
            OnButtonMergeFSExpenseWithDtClick();
        }

        /// <summary>
        /// Same double-click guard applied to the FS expense view and grid.
        /// </summary>
        private void gridFSExpense_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewFSExpense.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridFSExpense.GetRow(hitInfo.RowHandle) != null)
                this.bFSExpenseOpen_Click(null, null);
        }

        private void gridFSExpense_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountFSExpense();
        }

        private void viewFSExpense_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshFSExpenseButtons();
        }

        private void menuItemFSExpenseCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bFSExpenseCreateCopy_Click(null, null);
        }

        private void menuItemFSExpenseOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bFSExpenseOpen_Click(null, null);
        }

        private void menuItemFSExpenseDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bFSExpenseDelete_Click(null, null);
        }

        /// <summary>
        /// The CS receipt tab adds merge and unpool to the usual create, open and delete actions.
        /// </summary>
        private void bCSReceiptCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCSReceiptClick();
        }

        private void bCSReceiptOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenCSReceiptClick();
        }

        private void bCSReceiptDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteCSReceiptClick();
        }

        private void bCSReceiptMergeWithDt_Click(object sender, RoutedEventArgs e)
        {
            OnButtonMergeCSReceiptWithDtClick();
        }

        private void gridCSReceipt_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewCSReceipt.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridCSReceipt.GetRow(hitInfo.RowHandle) != null)
                this.bCSReceiptOpen_Click(null, null);
        }

        private void gridCSReceipt_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountCSReceipt();
        }

        private void viewCSReceipt_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshCSReceiptButtons();
        }

        private void menuItemCSReceiptCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bCSReceiptCreateCopy_Click(null, null);
        }

        private void menuItemCSReceiptOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bCSReceiptOpen_Click(null, null);
        }

        private void menuItemCSReceiptDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bCSReceiptDelete_Click(null, null);
        }

        /// <summary>
        /// Unpool works on the selection. RefreshCSReceiptButtons enables this button and its menu
        /// item once at least one row is selected.
        /// </summary>
        private void bCSReceiptUnpol_Click(object sender, RoutedEventArgs e)
        {
            OnButtonUnpoolCSReceiptClick();
        }

        /// <summary>
        /// The menu item forwards to the toolbar unpool handler, so both run
        /// OnButtonUnpoolCSReceiptClick.
        /// </summary>
        private void menuItemCSReceiptUnppol_Click(object sender, RoutedEventArgs e)
        {
            this.bCSReceiptUnpol_Click(null, null);
        }

        /// <summary>
        /// The CS expense tab mirrors CS receipt, with create, open, delete and unpool, but has no
        /// merge handler.
        /// </summary>
        private void bCSExpenseCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCSExpenseClick();
        }

        private void bCSExpenseOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenCSExpenseClick();
        }

        private void bCSExpenseDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteCSExpenseClick();
        }

        /// <summary>
        /// Same double-click guard applied to the CS expense view and grid.
        /// </summary>
        private void gridCSExpense_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewCSExpense.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.gridCSExpense.GetRow(hitInfo.RowHandle) != null)
                this.bCSExpenseOpen_Click(null, null);
        }

        private void gridCSExpense_FilterChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateCountCSExpense();
        }

        private void viewCSExpense_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshCSExpenseButtons();
        }

        private void menuItemCSExpenseCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bCSExpenseCreateCopy_Click(null, null);
        }

        private void menuItemCSExpenseOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bCSExpenseOpen_Click(null, null);
        }

        private void menuItemCSExpenseDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bCSExpenseDelete_Click(null, null);
        }

        /// <summary>
        /// Unpool for expenses depends on the selection count set in RefreshCSExpenseButtons, not
        /// on the focused row.
        /// </summary>
        private void bCSExpenseUnpol_Click(object sender, RoutedEventArgs e)
        {
            OnButtonUnpoolCSExpenseClick();
        }

        private void menuItemCSExpenseUnpool_Click(object sender, RoutedEventArgs e)
        {
            this.bCSExpenseUnpol_Click(null, null);
        }

        /// <summary>
        /// VskladGTD tab: copy, open and delete go to their own operations. Refresh and export are
        /// handled separately below.
        /// </summary>
        private void bVskladGTDCreateCopy_Click(object sender, RoutedEventArgs e)
        {
            OnButtonCreateCopyVskladGTDClick();
        }

        private void bVskladGTDOpen_Click(object sender, RoutedEventArgs e)
        {
            OnButtonOpenVskladGTDClick();
        }

        private void bVskladGTDDelete_Click(object sender, RoutedEventArgs e)
        {
            OnButtonDeleteVskladGTDClick();
        }

        private void bVskladGTDRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The ready declarations are not part of the shared refresh; they reload themselves.
            RefreshVskladGTDBackground();
        }

        /// <summary>
        /// Exports viewVskladGTD through the same save dialog and .xlsx writer as the other tabs.
        /// </summary>
        private void bVskladGTDExcel_Click(object sender, RoutedEventArgs e)
        {
            ExportToExcel(viewVskladGTD);
        }

        /// <summary>
        /// Unlike the other double-click handlers, the row check goes through viewVskladGTD.Grid,
        /// so the hit test and the row lookup both come from the same view.
        /// </summary>
        private void gridVskladGTD_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var hitInfo = this.viewVskladGTD.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo != null && hitInfo.HitTest != TableViewHitTest.HeaderPanel && hitInfo.HitTest != TableViewHitTest.Header &&
                this.viewVskladGTD.Grid.GetRow(hitInfo.RowHandle) != null)
                this.bVskladGTDOpen_Click(null, null);
        }

        /// <summary>
        /// Re-applies the VskladGTD enable rules on each focus change.
        /// </summary>
        private void viewVskladGTD_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RefreshVskladGTDButtons();
        }

        private void menuItemVskladGTDCopy_Click(object sender, RoutedEventArgs e)
        {
            this.bVskladGTDCreateCopy_Click(null, null);
        }

        private void menuItemVskladGTDOpen_Click(object sender, RoutedEventArgs e)
        {
            this.bVskladGTDOpen_Click(null, null);
        }

        private void menuItemVskladGTDDelete_Click(object sender, RoutedEventArgs e)
        {
            this.bVskladGTDDelete_Click(null, null);
        }

        /// <summary>
        /// The menu refresh runs the same background reload as the toolbar button, not the shared
        /// OnButtonRefreshClick.
        /// </summary>
        private void menuItemVskladGTDRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.bVskladGTDRefresh_Click(null, null);
        }
    }
}
