/*
 * Provides two digit-only cell editors bound to a Product, one for the additional code (up to 4
 * digits) and one for the commodity code (up to 10 digits). Each subscribes to the bound Product's
 * PropertyChanged event. When text is typed into an active cell, it resolves the text into a
 * catalog entry for the document header's EventDate and writes the entry back under an
 * isDisableProductPropertyChanged guard. Each keeps a tooltip with the entry's name and can open a
 * modal picker. SetParameters supplies the owner window and, for the commodity editor, the catalog
 * collections and the grid used by the picker.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Spr;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Edits a Product's additional code: typed digits are resolved to a TnvedDopCode, and OpenSpr
    /// lets the user pick one from the codes valid on the document date.
    /// </summary>
    public class VTnvedDopCodeEdit : TextEdit
    {
        /// <summary>
        /// Owner for the message box and picker window; stays null until SetParameters is called.
        /// </summary>
        private Window ownerWindow = null;

        /// <summary>
        /// Replacing Product moves the PropertyChanged subscription from the old product to the new
        /// one, through ProductProperty_Chnaged.
        /// </summary>
        public static readonly DependencyProperty ProductProperty = DependencyProperty.Register(
            name: "Product",
            propertyType: typeof(Product),
            ownerType: typeof(VTnvedDopCodeEdit),
            typeMetadata: new FrameworkPropertyMetadata(propertyChangedCallback: ProductProperty_Chnaged));

        public Product Product
        {
            get
            {
                return this.GetValue(ProductProperty) as Product;
            }
            set
            {
                this.SetValue(ProductProperty, value);
            }
        }

        public VTnvedDopCodeEdit()
        {
            // Validation is not triggered while typing or on Enter; resolving the code is left to
            // the product's change notifications.
            this.ValidateOnTextInput = false;
            this.ValidateOnEnterKeyPressed = false;
            this.MaxLength = 4;
            this.PreviewTextInput += this.VTnvedDopCodeEdit_PreviewTextInput;
        }

        void VTnvedDopCodeEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is checked. For example, "5" passes,
            // "a" is blocked, and empty text is let through.
            if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Raised while this editor itself writes TnvedDopCode, so the notification that the write
        /// causes is not handled as user input.
        /// </summary>
        private bool isDisableProductPropertyChanged = false;

        public void OpenSpr()
        {
            if (this.Product != null)
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;

                List<TnvedDopCode> dopCodes = null;
                // Codes are fetched only when the product has both a tree node and a header;
                // EventDate selects the codes valid on the document's date.
                if (this.Product.TnvedTree != null && this.Product.DocHeader != null)
                    dopCodes = this.Product.TnvedTree.GetDopCodes(this.Product.DocHeader.EventDate);
                // With no codes to offer, the cursor is restored before the blocking message, and
                // the picker is not opened.
                if (dopCodes == null || dopCodes.Count == 0)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;

                    DevExpress.Xpf.Core.DXMessageBox.Show(this.ownerWindow, "Дополнительные коды не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                TnvedDopCodesWindow tnvedDopCodesWindow = new TnvedDopCodesWindow(dopCodes);
                tnvedDopCodesWindow.Owner = this.ownerWindow;

                // Preselects the product's current code in the picker.
                tnvedDopCodesWindow.SelectedTnvedDopCode = this.Product.TnvedDopCode;

                this.Cursor = System.Windows.Input.Cursors.Arrow;                
                bool? result = tnvedDopCodesWindow.ShowDialog();

                // Comparing the nullable result with true treats a cancelled or closed window
                // (false or null) as no change.
                if (result == true)
                {
                    // The guard keeps the DopCode lookup branch in VTnvedEdit_PropertyChanged from
                    // running for notifications raised by this assignment.
                    this.isDisableProductPropertyChanged = true;

                    this.Product.TnvedDopCode = tnvedDopCodesWindow.SelectedTnvedDopCode;

                    this.isDisableProductPropertyChanged = false;

                    // After a pick, focus moves on to the next control, as if the user had
                    // finished the cell.
                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        public void SetParameters(Window ownerWindow)
        {
            this.ownerWindow = ownerWindow;
        }

        private static void ProductProperty_Chnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Static callback shared by all instances; sender is the editor whose Product value
            // changed.
            VTnvedDopCodeEdit edit = (VTnvedDopCodeEdit)sender;

            // Detaching from the old product stops it from driving this editor's lookups and
            // tooltip once it has been replaced.
            if (e.OldValue is Product)
            {
                ((Product)e.OldValue).PropertyChanged -= edit.VTnvedEdit_PropertyChanged;
            }

            if (e.NewValue is Product)
            {
                ((Product)e.NewValue).PropertyChanged += edit.VTnvedEdit_PropertyChanged;
            }

            // Refreshes the tooltip for the new product, or clears it when the product is null.
            edit.UpdateToolTip();
        }

        private void VTnvedEdit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The lookup runs only for DopCode changes made while the cell is actively edited and
            // not during this editor's own writes. For example, typing "0001" calls FindDopCode
            // with the EventDate and stores the result, which is null when nothing matches.
            if (e.PropertyName == "DopCode" && this.Product != null && this.isDisableProductPropertyChanged == false && this.EditMode == EditMode.InplaceActive)
            {
                // A missing tree or header gives null, which clears any previously resolved code.
                TnvedDopCode tnvedDopCode = this.Product.TnvedTree == null || this.Product.DocHeader == null ? null : this.Product.TnvedTree.FindDopCode(this.Product.DocHeader.EventDate, this.Product.DopCode);
                this.isDisableProductPropertyChanged = true;
                this.Product.TnvedDopCode = tnvedDopCode;
                this.isDisableProductPropertyChanged = false;
            }
            else if (e.PropertyName == "DopCodeId" || e.PropertyName == "TnvedDopCode")
            {
                this.UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            if (this.Product != null)
            {
                // Shows the resolved code's name; with no resolved code, the tooltip is removed.
                this.ToolTip = this.Product.TnvedDopCode == null ? null : Product.TnvedDopCode.Name;
            }
            else
            {
                this.ToolTip = null;
            }
        }
    }

    // Улучшенный редактор поля "Код товара"
    public class VTnvedEdit : TextEdit
    {
        private Window ownerWindow = null;
        /// <summary>
        /// Blocks re-entry: the picker can be requested both by Enter and by the deferred call from
        /// VTnvedEdit_PropertyChanged, and this flag keeps a second window from opening while one
        /// is shown.
        /// </summary>
        private bool isOpenedSpr = false;

        /// <summary>
        /// Catalog collections handed unchanged to TnvedWindow; set only through SetParameters.
        /// </summary>
        private ObservableCollection<TnvedTree> tnved10;
        private ObservableCollection<TnvedTree> tnvedTree;
        private ObservableCollection<TnvedTree> tnved10All;

        /// <summary>
        /// Optional grid refreshed after a pick, so rows updated together with this one show their
        /// new codes.
        /// </summary>
        private DevExpress.Xpf.Grid.GridControl grid = null;

        public static readonly DependencyProperty ProductProperty = DependencyProperty.Register(
            name: "Product",
            propertyType: typeof(Product),
            ownerType: typeof(VTnvedEdit),
            typeMetadata: new FrameworkPropertyMetadata(propertyChangedCallback: ProductProperty_Chnaged));

        public Product Product
        {
            get
            {
                return this.GetValue(ProductProperty) as Product;
            }
            set
            {
                this.SetValue(ProductProperty, value);
            }
        }

        public VTnvedEdit()
        {            
            this.ValidateOnTextInput = false;
            this.ValidateOnEnterKeyPressed = false;
            this.MaxLength = 10;

            // запрет ввода букв в поле редактора
            this.PreviewTextInput += this.VTnvedEdit_PreviewTextInput;

            // Обработка нажатия Enter в редакторе ввода значения
            // Перехват нажатия клавиш и в том случае, если событие уже обработано сеткой
            this.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(VTnvedEdit_PreviewKeyDown), true);
        }

        void VTnvedEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        /// <summary>
        /// Registered once, with handledEventsToo, so Enter reaches this even when the grid has
        /// already handled it.
        /// </summary>
        void VTnvedEdit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Resolves the code strictly: a blank code gives null, otherwise the catalog is
            // searched by code on the document date.
            if (e.Key == Key.Return)
            {
                // Строго проверяем код на корректность
                TnvedTree tnvedTree = this.Product.TnvedCode == null || this.Product.TnvedCode.Trim().Length == 0 ? null : DALRETRO.AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(this.Product.TnvedCode, this.Product.DocHeader.EventDate);

                // The picker is opened automatically only while the document has no expense
                // invoices and no PurchaseInvoicesPT entries.
                if (this.Product.DocHeader.ExpenseInvoices.Count == 0 && this.Product.DocHeader.PurchaseInvoicesPT.Count == 0)
                {
                    // A non-blank code opens the picker when it is unknown or when its catalog
                    // entry has Is10 false. Marking the key handled stops the Enter from being
                    // processed further.
                    if (this.Product.TnvedCode != null && this.Product.TnvedCode.Trim().Length != 0 && (tnvedTree == null || !tnvedTree.Is10))
                    {
                        this.OpenTnvedSpr();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Открытие справочника кодов ТН ВЭД ЕАЭС
        /// </summary>
        public void OpenTnvedSpr()
        {
            // Nothing happens without a product, or while a picker opened by this editor is still
            // showing.
            if (this.Product != null && this.isOpenedSpr == false)
            {                
                this.Cursor = Cursors.Wait;

                TnvedWindow wind = new TnvedWindow(this.tnvedTree, this.tnved10, this.tnved10All);
                wind.Owner = this.ownerWindow;

                // The flag is raised before the modal window opens and cleared at the end of the
                // method, after the window has been unbound.
                this.isOpenedSpr = true;                                
                wind.SelectedTnvedCode = this.Product.TnvedCode;

                // The date is passed only when a header exists; only the Date part is used.
                if (this.Product.DocHeader != null)
                    wind.Date = this.Product.DocHeader.EventDate.Date;
                wind.Country = this.Product.Country;
                // Search prefill depends on the IsAllowCC license flag or the window's demo info.
                // The search text is the trimmed ShortName, falling back to the trimmed Name: a
                // ShortName of "  " trims to empty, so Name is used.
                bool isenabled = (DALRETRO.Info.LicContext.LicenseData != null) && (DALRETRO.Info.LicContext.LicenseData.IsAllowCC);
                bool isDemo = wind.IsDemoTnvedInfo(); 
                if (isenabled || isDemo)
                {
                    string text = this.Product.ShortName == null ? "" : this.Product.ShortName.Trim();
                    if (String.IsNullOrEmpty(text))
                        text = this.Product.Name == null ? "" : this.Product.Name.Trim();
                    wind.SetSearchText(text);
                    wind.SetVtoTnvedSearchText(wind.SelectedTnvedCode);
                }

                // Collects every product in the same document whose trimmed, upper-cased Name
                // equals this one's, including this product itself, so a count above one means
                // another product shares the name. A blank name leaves the list empty.
                List<Product> ProductsWithMatchingNameArr = new List<Product>();
                if ((isenabled || isDemo) && this.Product.DocHeader != null)
                {
                    string productName = this.Product.Name;
                    if (!String.IsNullOrEmpty(productName))
                    {
                        productName = productName.Trim().ToUpper();
                        foreach (Product p in this.Product.DocHeader.Products)
                        {
                            string pName = p.Name != null ? p.Name.Trim().ToUpper() : "";
                            if (productName == pName)
                                ProductsWithMatchingNameArr.Add(p);
                        }
                    }
                    wind.ProductsEqualName = ProductsWithMatchingNameArr;
                }

                // Direction comes from the column's DataContext. FormatDt gives ExpEu when its
                // regime Direction is 2, and GoodsTS gives ExpEu for procedure "ЭК"; both give
                // ImpEu otherwise. Any other context leaves Direction as the window sets it.
                DevExpress.Xpf.Grid.EditGridCellData editData = this.DataContext as DevExpress.Xpf.Grid.EditGridCellData;
                if (editData != null && editData.Column != null)
                {
                    DevExpress.Xpf.Grid.GridColumn gridColumn = editData.Column as DevExpress.Xpf.Grid.GridColumn;
                    if (gridColumn.DataContext is FormatDt)
                    {
                        FormatDt format = (FormatDt)gridColumn.DataContext;
                        wind.Direction = format.GtdRegime != null && format.GtdRegime.Direction == 2 ? AppServices.Services.GoodsHelpDirection.ExpEu : AppServices.Services.GoodsHelpDirection.ImpEu;
                    }
                    else if (gridColumn.DataContext is GoodsTS)
                    {
                        GoodsTS goodsTs = (GoodsTS)gridColumn.DataContext;
                        wind.Direction = goodsTs.CustomsProcedure == "ЭК" ? AppServices.Services.GoodsHelpDirection.ExpEu : AppServices.Services.GoodsHelpDirection.ImpEu;
                    }
                }

                // The cursor is reset before the dialog, because ShowDialog blocks until it is
                // closed.
                this.Cursor = Cursors.Arrow;                
                bool? result = wind.ShowDialog();

                if (result == true)
                {
                    // Guards the TnvedTree writes below, so their notifications do not re-run the
                    // code lookup or reopen the picker.
                    this.isDisableProductPropertyChanged = true;

                    // When names are shared, the window's resolver result decides the scope. For
                    // example, this product A is coded while B and C are blank: ApplyEmptyTnved
                    // updates B and C only, ApplyRewrite updates all three, and any other result
                    // updates A alone.
                    if (ProductsWithMatchingNameArr.Count > 1)
                    {
                        if (wind.TnvedResolverResult == TnvedResolverResult.ApplyEmptyTnved)
                        {                            
                            foreach (Product p in ProductsWithMatchingNameArr)
                            {
                                if ((p.TnvedCode == null || p.TnvedCode.Trim().Length == 0))
                                {

                                    p.TnvedTree = wind.SelectedTnved;
                                }
                            }
                        }
                        else if (wind.TnvedResolverResult == TnvedResolverResult.ApplyRewrite)
                        {
                            foreach (Product p in ProductsWithMatchingNameArr)
                            {
                                p.TnvedTree = wind.SelectedTnved;
                            }
                        }
                        else
                        {
                            this.Product.TnvedTree = wind.SelectedTnved;
                        }
                    }
                    else
                    {
                        this.Product.TnvedTree = wind.SelectedTnved;
                    }


                    this.isDisableProductPropertyChanged = false;

                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    // Обновить содержимое grid
                    if (this.grid != null)
                        this.grid.RefreshData();

                    // UnbindTnved is called on both the accept and the cancel path.
                    wind.UnbindTnved();
                }
                else
                {
                    wind.UnbindTnved();
                }
                // Clearing the flag lets the picker be opened again.
                this.isOpenedSpr = false;
            }
        }

        /// <summary>
        /// Stores the catalog collections, owner and optional grid used by OpenTnvedSpr; grid may
        /// be left null to skip the refresh.
        /// </summary>
        public void SetParameters(ObservableCollection<TnvedTree> tnved10, ObservableCollection<TnvedTree> tnvedTree, ObservableCollection<TnvedTree> tnved10All, Window ownerWindow, 
            DevExpress.Xpf.Grid.GridControl grid = null)
        {
            this.tnved10 = tnved10;
            this.tnvedTree = tnvedTree;
            this.tnved10All = tnved10All;
            this.ownerWindow = ownerWindow;
            this.grid = grid;
        }

        /// <summary>
        /// Same subscription handover as in VTnvedDopCodeEdit, wired to this editor's handler.
        /// </summary>
        private static void ProductProperty_Chnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VTnvedEdit edit = (VTnvedEdit)sender;

            if (e.OldValue is Product)
            {
                ((Product)e.OldValue).PropertyChanged -= edit.VTnvedEdit_PropertyChanged;
            }

            if (e.NewValue is Product)
            {
                ((Product)e.NewValue).PropertyChanged += edit.VTnvedEdit_PropertyChanged;
            }

            edit.UpdateToolTip();
        }

        private bool isDisableProductPropertyChanged = false;
        private void VTnvedEdit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // For TnvedCode changes typed into an active cell, the code is resolved on the
            // document date and written to TnvedTree under the guard. A blank code gives null.
            if (e.PropertyName == "TnvedCode" && this.Product != null && this.isDisableProductPropertyChanged == false && this.EditMode == EditMode.InplaceActive)
            {
                TnvedTree tnvedTree = this.Product.TnvedCode == null || this.Product.TnvedCode.Trim().Length == 0 ? null : DALRETRO.AppServices.Context.SessionManager.Catalogs.TnvedTree.GetByCode(this.Product.TnvedCode, this.Product.DocHeader.EventDate);
                this.isDisableProductPropertyChanged = true;
                this.Product.TnvedTree = tnvedTree;
                this.isDisableProductPropertyChanged = false;

                // Открыть справочник не только по Enter, но и при изменении кода в ячейке грида
                if (this.Product.DocHeader.ExpenseInvoices.Count == 0 && this.Product.DocHeader.PurchaseInvoicesPT.Count == 0) 
                {
                    // A non-blank code that did not resolve opens the picker through BeginInvoke,
                    // which queues it to run after the current change notification has finished.
                    if (this.Product.TnvedTree == null && !String.IsNullOrEmpty(this.Product.TnvedCode) && this.Product.TnvedCode.Trim().Length > 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(this.OpenTnvedSpr));
                    }
                }
            }
            else if (e.PropertyName == "TnvedId" || e.PropertyName == "TnvedTree")
            {
                // Changes to the id or the node only refresh the tooltip.
                this.UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            if (this.Product != null)
            {
                // The full catalog name is shown in a borderless 400 by 150 rich text box rather
                // than as a plain string, so long names fit.
                this.ToolTip = this.Product.TnvedTree == null ? null : new Microsoft.Windows.Controls.RichTextBox() { Text = this.Product.TnvedTree.Name, Width = 400, Height = 150, BorderThickness = new Thickness(0) };
            }
            else
            {
                this.ToolTip = null;
            }
        }
    }
}
