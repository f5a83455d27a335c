/*
 * Shows a grid of TnvedInstructionsProduct rows with the document number and regime in text fields
 * above it. CreateColumns builds every column in code before the rows are bound. It adds a hidden
 * grouping column on StringValue and then one column per product parameter, each bound to a
 * Product sub-property. CreateColumn sets each column's binding path, width, sorting and editor,
 * then gives every column a header with the enum description and a tag holding its parameter type.
 * The product list passed to the constructor is used only by the Manufacturer drop-down, which
 * joins catalog manufacturers with those already entered on products.
 */
namespace DALRETRO.TnvedInstructions
{
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Docking;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.Grid;
    using DALRETRO;
    using DALRETRO.AppServices;
    using DALRETRO.AppServices.TnvedInstructions;
    using DALRETRO.Domain;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Domain.Models.Documents;
    using DALRETRO.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class TnvedInstructionsWindow : DXWindow
    {
        /// <summary>
        /// Read only by the Manufacturer editor's button handler, to add manufacturer names already
        /// typed on products to the drop-down.
        /// </summary>
        private List<Product> products;

        public TnvedInstructionsWindow(string docNumber, string regime, List<TnvedInstructionsProduct> tnvedInstructionsProducts, List<Product> products)
        {
            this.InitializeComponent();
            this.products = products;
            this.docNumber.Text = docNumber;
            this.regime.Text = regime;
            // Columns are built before ItemsSource is set, so the grid binds rows against the
            // final column set.
            this.CreateColumns();
            this.grid.ItemsSource = tnvedInstructionsProducts;
        }

        /// <summary>
        /// Maps one parameter type to a configured column. A type without a case here still gets a
        /// column, but it has only a header and tag, with no binding path.
        /// </summary>
        private GridColumn CreateColumn(DALRETRO.Domain.Enum.ParameterType parameterType)
        {
            GridColumn column = new GridColumn();
            // No case assigns toolTip, so every header is created with a null tooltip.
            string toolTip = null;
            switch (parameterType)
            {
                case DALRETRO.Domain.Enum.ParameterType.Position:
                    column.Name = "clmPosition";
                    column.FieldName = "Product.Position";
                    column.Width = 100f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    // Position is the only column given a default ascending sort, so rows within
                    // each group start in position order.
                    column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                    // Position and TnvedCode are set read-only here; the other columns set no
                    // ReadOnly flag.
                    column.ReadOnly = true;
                    break;

                case DALRETRO.Domain.Enum.ParameterType.TnvedCode:
                    column.Name = "clmTnved";
                    column.FieldName = "Product.TnvedCode";
                    column.Width = 110f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.ReadOnly = true;
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Name:
                    column.Name = "clmName";
                    column.FieldName = "Product.Name";
                    column.Width = 300f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    // The multi-line editor wraps text but does not accept Enter or Tab, and its
                    // length limit comes from Context for Product.Name.
                    column.EditSettings = new MemoEditSettings
                    {
                        IsTextEditable = true,
                        ShowIcon = false,
                        MemoAcceptsReturn = false,
                        MemoAcceptsTab = false,
                        MaxLength = Context.GetMaxLength<Product>(a => a.Name),
                        MemoTextWrapping = TextWrapping.Wrap
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Manufacturer:
                    column.Name = "clmManufacturer";
                    column.FieldName = "Product.Manufacturer";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    // Manufacturer is a combo box whose items are loaded only when its default
                    // button is clicked, not when the column is created.
                    column.EditSettings = new ComboBoxEditSettings { MaxLength = Context.GetMaxLength<Product>(a => a.Manufacturer) };
                    (column.EditSettings as ComboBoxEditSettings).DefaultButtonClick += delegate (object s, RoutedEventArgs e)
                    {
                        // The catalog is reloaded on every click, so the list reflects the latest
                        // catalog.
                        Context.SessionManager.Catalogs.ManufacturerCatalog.Reload();
                        List<string> list = (from a in Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers() select a.ManufacturerName.Name).ToList<string>();
                        // Names from products are added if they are not blank and not already
                        // present. Contains is case-sensitive, so "ACME" in the catalog and "Acme"
                        // on a product both end up in the list.
                        foreach (Product product in this.products)
                        {
                            if ((product.Manufacturer != null) && (product.Manufacturer.Trim().Length > 0))
                            {
                                if (!list.Contains(product.Manufacturer))
                                {
                                    // Once merged, the list is sorted alphabetically and set as
                                    // the ItemsSource of the combo box that was clicked.
                                    list.Add(product.Manufacturer);
                                }
                            }
                        }
                        (s as DevExpress.Xpf.Editors.ComboBoxEdit).ItemsSource = (from a in list orderby a select a).ToList<string>();
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Trademark:
                    column.Name = "clmTrademark";
                    column.FieldName = "Product.Trademark";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Trademark)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.ProductBrand:
                    column.Name = "clmProductBrand";
                    column.FieldName = "Product.Brand";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Brand)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.ProductModel:
                    column.Name = "clmProductModel";
                    column.FieldName = "Product.Model";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Model)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.ArticleDT:
                    column.Name = "clmArticleDT";
                    column.FieldName = "Product.ArticleDT";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.ArticleDT)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.SerialNum:
                    column.Name = "clmSerialNumbers";
                    column.FieldName = "Product.SerialNum";
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    // SerialNum gets no EditSettings, so it uses the grid's default editor with no
                    // length limit.
                    column.Width = 200f;
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Gost:
                    column.Name = "clmGost";
                    column.FieldName = "Product.Gost";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Gost)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Grade:
                    column.Name = "clmGrade";
                    column.FieldName = "Product.Grade";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Grade)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Grades4403:
                    column.Name = "clmGrades4403";
                    column.FieldName = "Product.Grades4403";
                    column.Width = 235f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Grades4403)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.KindOfWood:
                    column.Name = "clmKindOfWood";
                    column.FieldName = "Product.KindOfWood";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.KindOfWood)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.Dimension:
                    column.Name = "clmDimension";
                    column.FieldName = "Product.Dimension";
                    column.Width = 150f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings
                    {
                        MaxLength = Context.GetMaxLength<Product>(a => a.Dimension)
                    };
                    break;

                case DALRETRO.Domain.Enum.ParameterType.ReleaseDate:
                    column.Name = "clmReleaseDate";
                    column.FieldName = "Product.ReleaseDate";
                    column.Width = 110f;
                    column.AllowSorting = DevExpress.Utils.DefaultBoolean.True;
                    // FindResource searches the grid's resources and its ancestors, and throws if
                    // "releaseDateTemplate" is not found.
                    column.CellTemplate = (DataTemplate) this.grid.FindResource("releaseDateTemplate");
                    break;
            }
            // The header title is the enum description of the parameter type, so header text
            // follows the enum's descriptions.
            column.Header = new ProductEditorHeaderData
            {
                Title = Enumerations.GetEnumDescription(parameterType),
                ToolTip = toolTip
            };
            // The tag keeps the parameter type on the column, so a column can be linked back to
            // its parameter without parsing its name.
            column.Tag = new GridColumnTagObject
            {
                ParameterType = parameterType
            };
            return column;
        }

        private void CreateColumns()
        {
            // BeginInit/EndInit batch the column changes, and the finally block ensures EndInit
            // runs even if building a column throws.
            this.grid.BeginInit();
            try
            {
                // Clearing first means a second call replaces the columns instead of adding to
                // them.
                this.grid.Columns.Clear();
                // GroupIndex 0 makes StringValue the only grouping level, with groups in ascending
                // order. Its header data is empty because grouped columns are shown as group rows
                // rather than headers.
                GridColumn column = new GridColumn {
                    Name = "clmGroup",
                    FieldName = "StringValue",
                    SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
                    GroupIndex = 0,
                    Header = new ProductEditorHeaderData()
                };
                this.grid.Columns.Add(column);
                // The add order sets the default left-to-right column order after the grouping
                // column.
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Position));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Name));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Manufacturer));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Trademark));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.ProductBrand));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.ProductModel));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.ArticleDT));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.SerialNum));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Gost));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Grade));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Grades4403));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.KindOfWood));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.Dimension));
                this.grid.Columns.Add(this.CreateColumn(DALRETRO.Domain.Enum.ParameterType.ReleaseDate));
            }
            finally
            {
                this.grid.EndInit();
            }
        }
    }
}
