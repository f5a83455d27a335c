using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using DALRETRO.AppServices;
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor
    {
#if false // repeat: these members stand in VProductsEditor.xaml.cs (Products in DocumentProductsEditor.xaml.cs, over ProductsProperty)
        private readonly FormatDTCatalogsManager formatDTCatalogsManager;

        public DocHeader DocHeader { get; set; }

        public bool AllowCopyPaste { get; set; }

        public IList<Product> Products { get; set; }
        public bool AllowCustomsSort { get; set; }

        private bool isReadOnly;
        public ProductsEditorView productsEditorView;
#endif


        #region Функции

        //Вызывается для каждого параметра для всех файлов xml при создании документов
        private object PrepareParameter(object p, GridColumn column)
        {
            if (p is null)
            {
                return null;
            }

            if (!(p is string) && column.FieldType == typeof(string))
            {
                if (p is DateTime)
                {
                    p = ((DateTime)p).ToString("dd.MM.yyyy");
                }
                else
                {
                    p = p.ToString();
                }
            }
            #region Укорачивание строк
            // For a column not listed below, MaxLength stays 0 and the string is returned
            // unchanged.
            if (p is string ss)
            {
                int MaxLength = 0;

                if (column.FieldName == "Name")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Name);
                }
                else if (column.FieldName == "ShortName")
                {
                    // ShortName has a fixed cap of 100 and is cut at word boundaries rather than
                    // at a character count.
                    return StringHelper.ShortStringByWords(ss, 100);
                }
                else if (column.FieldName == "Article")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Article);
                }
                else if (column.FieldName == "OldIdentifier")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.OldIdentifier);
                }
                else if (column.FieldName == "ArticleDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.ArticleDT);
                }
                else if (column.FieldName == "TnvedCode")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.TnvedCode);
                }
                else if (column.FieldName == "DopCode")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DopCode);
                }
                else if (column.FieldName == "RestrictionSign")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.RestrictionSign);
                }
                else if (column.FieldName == "IntellectPropertySign")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.IntellectPropertySign);
                }
                else if (column.FieldName == "GroupAttr")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.GroupAttr);
                }
                else if (column.FieldName == "Manufacturer")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Manufacturer);
                }
                else if (column.FieldName == "Brand")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Brand);
                }
                else if (column.FieldName == "Model")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Model);
                }
                else if (column.FieldName == "Trademark")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Trademark);
                }
                else if (column.FieldName == "Dimension")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Dimension);
                }
                else if (column.FieldName == "Gost")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Gost);
                }
                else if (column.FieldName == "Grade")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Grade);
                }
                else if (column.FieldName == "Grades4403")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Grades4403);
                }
                else if (column.FieldName == "KindOfWood")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.KindOfWood);
                }
                else if (column.FieldName == "VinCode")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.VinCode);
                }
                else if (column.FieldName == "BodyNumber")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.BodyNumber);
                }
                else if (column.FieldName == "EngineNumber")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.EngineNumber);
                }
                else if (column.FieldName == "ChassisNumber")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.ChassisNumber);
                }
                else if (column.FieldName == "CabinNumber")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.CabinNumber);
                }
                else if (column.FieldName == "ModelAutomobile")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.ModelAutomobile);
                }
                else if (column.FieldName == "EnergyEdIzm")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.EnergyEdIzm);
                }
                else if (column.FieldName == "InvoiceNumber")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.InvoiceNumber);
                }
                else if (column.FieldName == "PalleteDescription")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.PalleteDescription);
                }
                else if (column.FieldName == "IdentifierG31")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.IdentifierG31);
                }
                else if (column.FieldName == "G44ContractName")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.G44ContractName);
                }
                else if (column.FieldName == "G44InvoiceName")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.G44InvoiceName);
                }
                else if (column.FieldName == "Contractor")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Contractor);
                }
                else if (column.FieldName == "ReceiptNumDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.ReceiptNumDT);
                }
                else if (column.FieldName == "DutyRate")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DutyRate);
                }
                else if (column.FieldName == "AntidempingRate")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.AntidempingRate);
                }
                else if (column.FieldName == "NDSRate")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.NDSRate);
                }
                else if (column.FieldName == "Procedure")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.Procedure);
                }
                else if (column.FieldName == "NumDogovor")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.NumDogovor);
                }
                else if (column.FieldName == "DocumentNumber1")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber1);
                }
                else if (column.FieldName == "DocumentNumber2")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber2);
                }
                else if (column.FieldName == "DocumentNumber3")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber3);
                }
                else if (column.FieldName == "DocumentNumber4")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber4);
                }
                else if (column.FieldName == "DocumentNumber5")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber5);
                }
                else if (column.FieldName == "DocumentNumber6")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber6);
                }
                else if (column.FieldName == "DocumentNumber7")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber7);
                }
                else if (column.FieldName == "DocumentNumber8")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber8);
                }
                else if (column.FieldName == "DocumentNumber9")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber9);
                }
                else if (column.FieldName == "DocumentNumber10")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.DocumentNumber10);
                }
                else if (column.FieldName == "G40NumDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.G40NumDT);
                }
                else if (column.FieldName == "G40Tnved")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.G40Tnved);
                }
                else if (column.FieldName == "SerialNum")
                {
                    // Serial numbers are joined into one line: line breaks become ", " and
                    // trailing breaks are dropped, e.g. "A1\r\nB2\r\n" becomes "A1, B2". This
                    // value is not cut to a field length.
                    var val = (string)p;
                    if (!string.IsNullOrEmpty(val))
                    {
                        val = val.Replace("\r\n", "\r").TrimEnd('\r').Replace("\r", ", ");
                        return val;
                    }
                }
                else if (column.FieldName == "FSNumDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.FSNumDT);
                }
                else if (column.FieldName == "FSIdentifier")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.FSIdentifier);
                }
                else if (column.FieldName == "NumPrevDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.NumPrevDT);
                }
                else if (column.FieldName == "ProcPrevDT")
                {
                    MaxLength = Context.GetMaxLength<Product>(a => a.ProcPrevDT);
                }

                // Only strings longer than the limit are cut, e.g. a 300-character Name with limit
                // 255 keeps its first 255 characters.
                if (MaxLength != 0)
                {
                    string s = ss;
                    if (s.Length > MaxLength)
                    {
                        return s.Substring(0, MaxLength);
                    }
                }
            }
            #endregion
            return p;
        }

        #endregion
        /// <summary>
        /// Menu items are rebuilt each time the menu opens, and only for the table view. Everything
        /// is hidden first, then exactly one copy-style and one paste-style set is shown.
        /// Product-level items appear when rows are selected or products are buffered; otherwise
        /// cell-parameter items appear. Cut and paste stay hidden when read-only.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (grid.View is TableView)
            {
                // Hide
                menuItemCopy.Visibility = Visibility.Collapsed;
                menuItemCut.Visibility = Visibility.Collapsed;
                menuItemPaste.Visibility = Visibility.Collapsed;
                menuItemCopyProducts.Visibility = Visibility.Collapsed;
                menuItemCutProducts.Visibility = Visibility.Collapsed;
                menuItemPasteProducts.Visibility = Visibility.Collapsed;
                menuItemCopyProductsMnrCompliance.Visibility = Visibility.Collapsed;
                menuItemCutProductsMnrCompliance.Visibility = Visibility.Collapsed;
                menuItemPasteProductsMnrCompliance.Visibility = Visibility.Collapsed;

                // Doc
                if (formatDTCatalogsManager.Document is MnrProductComplianceCatalog)
                {
                    if (AllowCopyProducts())
                    {
                        menuItemCopyProductsMnrCompliance.Visibility = Visibility.Visible;

                        if (!isReadOnly)
                        {
                            menuItemCutProductsMnrCompliance.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        menuItemCopy.Visibility = Visibility.Visible;
                        menuItemCopy.IsEnabled = AllowCopyParameters();

                        if (!isReadOnly)
                        {
                            menuItemCut.Visibility = Visibility.Visible;
                            menuItemCut.IsEnabled = AllowCopyParameters();
                        }
                    }

                    if (AllowPasteProducts())
                    {
                        if (!isReadOnly)
                        {
                            menuItemPasteProductsMnrCompliance.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (!isReadOnly)
                        {
                            menuItemPaste.Visibility = Visibility.Visible;
                            menuItemPaste.IsEnabled = AllowPasteParameters();
                        }
                    }
                }
                else
                {
                    if (AllowCopyProducts())
                    {
                        menuItemCopyProducts.Visibility = Visibility.Visible;

                        if (!isReadOnly)
                        {
                            menuItemCutProducts.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        menuItemCopy.Visibility = Visibility.Visible;
                        menuItemCopy.IsEnabled = AllowCopyParameters();

                        if (!isReadOnly)
                        {
                            menuItemCut.Visibility = Visibility.Visible;
                            menuItemCut.IsEnabled = AllowCopyParameters();
                        }
                    }

                    if (AllowPasteProducts())
                    {
                        if (!isReadOnly)
                        {
                            menuItemPasteProducts.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        if (!isReadOnly)
                        {
                            menuItemPaste.Visibility = Visibility.Visible;
                            menuItemPaste.IsEnabled = AllowPasteParameters();
                        }
                    }
                }
                return;
            }
        }
        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyParameters();
        }

        private void menuItemCut_Click(object sender, RoutedEventArgs e)
        {
            CutParameters();
        }

        private void menuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            PasteParameters();
        }
        #region Товары

        public bool AllowCopyProducts()
        {
            // Copying products needs at least one selected row.
            if (GridHelper.GetSelectedRows(grid).Count == 0)
            {
                return false;
            }

            return true;
        }

        public bool AllowPasteProducts()
        {
            if (isReadOnly)
            {
                return false;
            }

            string text = Clipboard.GetText();
            // Internal paste is offered only while the clipboard still holds the marker text
            // written by CopyProducts; if anything else has been copied since, the buffered
            // products are ignored.
            bool isDalretroObject = text != null && text.StartsWith("DALRETRO_OBJECT_");
            if (Buffer.DataType != typeof(Product) || !isDalretroObject)
            {
                return false;
            }

            return true;
        }

        public void CopyProducts()
        {
            if (!AllowCopyPaste)
            {
                return;
            }

            var s = GridHelper.GetSelectedRows(grid);
            var products = new List<Product>();

            foreach (Product p in s)
            {
                // Each copy is a fresh Product filled by Assign, so later edits to the source rows
                // do not change what gets pasted.
                Product nP = new Product();
                nP.Assign(p);
                products.Add(nP);
            }
            Buffer.SetData(products, typeof(Product));
            #region Объектный редактор
            // The clipboard carries only a marker plus the buffer's hash code, not the product
            // data; the real rows stay in Buffer inside the process, so they cannot be pasted into
            // another application.
            Clipboard.SetText("DALRETRO_OBJECT_" + Buffer.Data.GetHashCode().ToString());
            #endregion
        }

        public void CutProducts()
        {
            if (!AllowCopyPaste)
            {
                return;
            }
            if (isReadOnly)
            {
                return;
            }
            // Copy runs first so the removed rows are already buffered; the selection is read
            // again here because CopyProducts does not return it.
            CopyProducts();
            var items = GridHelper.GetSelectedRows(grid);
            ((ProductItems)Products).BeginUpdate();
            try
            {
                foreach (Product p in items)
                {
                    Products.Remove(p);
                }
            }
            finally
            {
                ((ProductItems)Products).EndUpdate();
            }
            ((TableView)grid.View).ClearSelection();
        }

        public void PasteProducts()
        {
            #region Копирование\Вставка
            if (!AllowCopyPaste)
            {
                return;
            }
            if (isReadOnly)
            {
                return;
            }

            var l = (IList<Product>)Buffer.Data;
            var products = new List<Product>();

            // Each buffered product is cloned again on paste, so the same buffer can be pasted
            // several times without two rows sharing one instance.
            foreach (Product p in l)
            {
                Product nP = new Product();
                // DocHeader is set before Assign so that anything Assign or the property setters
                // derive from the header already sees the target document.
                nP.DocHeader = DocHeader;
                nP.Assign(p);
                // The date part of the header event date is the key for both catalog lookups
                // below; DocHeader must be set before pasting or this line throws.
                var docDate = DocHeader.EventDate.Date;
                //Проверка кода ТНВЭД и Доп.Кода ТНВЭД при вставке 
                var dopCode = nP.DopCode;
                if (nP.TnvedCode != null && nP.TnvedCode.Trim().Length > 0)
                {
                    // Re-resolves the tariff node for the document's own date, since the copied
                    // node may come from another document or date. The additional code is saved
                    // first and written back, because the tariff assignment on the line above may
                    // clear or overwrite DopCode.
                    nP.TnvedTree = Context.SessionManager.Catalogs.TnvedTree.GetByCode(nP.TnvedCode, docDate);
                    nP.DopCode = dopCode;
                }
                // The additional-code lookup depends on the tree node just resolved, so it must
                // run after it; if the code did not resolve, TnvedDopCode keeps whatever Assign
                // copied.
                if (nP.TnvedTree != null && nP.DopCode != null && nP.DopCode.Trim().Length > 0)
                {
                    nP.TnvedDopCode = nP.TnvedTree.FindDopCode(docDate, nP.DopCode);
                }
                if (productsEditorView == ProductsEditorView.PurchaseInvoicve)
                {
                    // In the purchase invoice view every pasted row gets a fresh key and loses its
                    // parent link, so that copies do not share identity with the source rows or
                    // attach under a parent from elsewhere.
                    nP.KeyId = Guid.NewGuid();
                    nP.ParentKeyId = null;
                }
                products.Add(nP);
            }
            ((ProductItems)Products).BeginUpdate();
            try
            {
                // If the list holds only empty placeholder rows, they are cleared so the paste
                // replaces them instead of appending after blanks. Express declarations judge
                // emptiness by FS identifier, consignor and consignee instead.
                if ((productsEditorView != ProductsEditorView.ExpressDT && Context.IsEmptyProducts(Products)) ||
                    (productsEditorView == ProductsEditorView.ExpressDT && Context.IsEmptyProductsByFSIdentifireConsignorConsignee(Products)))
                {
                    Products.Clear();
                }
                foreach (Product p in products)
                {
                    Products.Add(p);
                }
                // The customs sort index is rebuilt inside the update block, while the collection
                // is still suspended, so the grid sees the new order together with the new rows.
                if (AllowCustomsSort)
                {
                    RefreshDictSourceIndexRowHandle();
                }
            }
            finally
            {
                ((ProductItems)Products).EndUpdate();
            }
            // Selection runs after EndUpdate, because list indexes and row handles for the new
            // rows only resolve once the collection has been published to the grid. Table and tree
            // views need different select calls (SelectRow against SelectNode).
            if (grid.View is TableView == true)
            {
                var view = (TableView)grid.View;
                view.BeginSelection();
                try
                {
                    view.ClearSelection();
                    foreach (Product p in products)
                    {
                        // The pasted instances are themselves in Products, so IndexOf finds them
                        // by reference; each index maps to a row handle, which takes grouping,
                        // sorting and filtering into account.
                        var idx = Products.IndexOf(p);
                        var rowHandle = grid.GetRowHandleByListIndex(idx);
                        view.SelectRow(rowHandle);
                    }
                }
                finally
                {
                    view.EndSelection();
                }
                return;
            }
            if (grid.View is TreeListView)
            {
                var view = (TreeListView)grid.View;
                view.BeginSelection();
                try
                {
                    view.ClearSelection();
                    foreach (Product p in products)
                    {
                        var idx = Products.IndexOf(p);
                        var rowHandle = grid.GetRowHandleByListIndex(idx);
                        view.SelectNode(rowHandle);
                    }
                }
                finally
                {
                    view.EndSelection();
                }
                return;
            }
            #endregion
        }

        #endregion
    }
}
