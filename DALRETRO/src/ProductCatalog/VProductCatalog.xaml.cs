using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.XtraGrid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.UserField;
using DALRETRO.Helpers;
using DALRETRO.Spr;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;

namespace DALRETRO.ProductCatalog
{
    public partial class VProductCatalog : UserControl
    {
        public VProductCatalog(DocHeader document, ProductCatalogMode mode, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();
            this.document = document;
            productCatalogMode = mode;
            this.errorsNavigator = errorsNavigator;
            productCatalogContext = Context.GetProductCatalogContext();
            CreateColumns();
            InitColumnMenu(view);
            Reload(document);
            Unloaded += delegate(object s, RoutedEventArgs e)
            {
                GridHelper.SaveLayout(GridLayoutView.ProductsCatalog, grid);
            };
            RefreshColumnButtons();
        }

        public bool IsSyncDetected { get; set; }

        private void Reload(DocHeader doc)
        {
            productCatalogAggregateList = new ProductCatalogAggregateList(grid, doc, this);
            grid.ItemsSource = productCatalogAggregateList;
            grid.ExpandAllGroups();
        }

        private void InitColumnMenu(TableView view)
        {
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemClearGrouping"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupBox"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupColumn"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemGroupSummaryEditor"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemUnGroupColumn"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "SearchPanel"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemSortAscending"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemSortDescending"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "BestFit"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "BestFitColumns"
            });
            view.ColumnMenuCustomizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = "ItemClearSorting"
            });
            itemHideColumn = new BarButtonItem();
            itemHideColumn.Content = "Исключить из синхронизации";
            itemHideColumn.ItemClick += itemHideColumn_ItemClick;
            view.ColumnMenuCustomizations.Add(itemHideColumn);
        }

        private void itemHideColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (activeColumn == null)
            {
                return;
            }
            activeColumn.Visible = false;
        }

        public ProductCatalogAggregateList ProductCatalogAggregateList
        {
            get
            {
                return productCatalogAggregateList;
            }
        }

        private GridColumn CreateColumn(ParameterType parameterType)
        {
            GridColumn gridColumn = new GridColumn();
            DataTemplate invalidStatusManufacturerEmptyTemplate = null;
            DataTemplate headerTemplate = (DataTemplate)grid.FindResource("headerTmp");
            DataTemplate cellDataTemplate;
            DataTemplate cellModifiedDataTemplate;
            switch (parameterType)
            {
                case ParameterType.ArticleDT:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.ArticleDT");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.ArticleDT", "RowData.Row.ProductCatalog.ArticleDT");
                    gridColumn.Width = 120.0;
                    gridColumn.Name = "clmArticleDT";
                    // Only columns whose Header is a HeaderObj get the column-wide copy buttons;
                    // RefreshColumnButtons enables or disables them. Article and ManufacturerName
                    // keep a plain string header, so they have no bulk copy buttons.
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.Article:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.Article");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.Article", "RowData.Row.ProductCatalog.Article");
                    gridColumn.Header = Enumerations.GetEnumDescription(parameterType);
                    gridColumn.Width = 120.0;
                    gridColumn.Name = "clmArticle";
                    break;
                case ParameterType.Manufacturer:
                    {
                        // Both paths point at ManufacturerObject.Name, so the two rows of a
                        // differing manufacturer cell show the same value. The plain cell also
                        // uses the template that has the "choose from catalogue" button.
                        cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.ManufacturerObject.Name", "RowData.Row.ManufacturerObject.Name");
                        invalidStatusManufacturerEmptyTemplate = CreateNotEqualManufacturerTemplate("RowData.Row.ManufacturerObject.Name");
                        cellDataTemplate = invalidStatusManufacturerEmptyTemplate;
                        gridColumn.Header = Enumerations.GetEnumDescription(parameterType);
                        gridColumn.Width = 120.0;
                        gridColumn.Name = "clmManufacturer";
                        break;
                    }
                case ParameterType.ProductModel:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.Model");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.Model", "RowData.Row.ProductCatalog.Model");
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.Width = 160.0;
                    gridColumn.Name = "clmModel";
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.ProductBrand:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.Brand");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.Brand", "RowData.Row.ProductCatalog.Brand");
                    gridColumn.Width = 160.0;
                    gridColumn.Name = "clmBrand";
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.Trademark:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.Trademark");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.Trademark", "RowData.Row.ProductCatalog.Trademark");
                    gridColumn.Width = 160.0;
                    gridColumn.Name = "clmTrademark";
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.Name:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.Name");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.Name", "RowData.Row.ProductCatalog.Name");
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.Width = 250.0;
                    gridColumn.Name = "clmName";
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.TnvedCode:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.TnvedCode");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.TnvedCode", "RowData.Row.ProductCatalog.TnvedCode");
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.Width = 130.0;
                    gridColumn.Name = "clmTnvedCode";
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.DopCode:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.DopCode");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.DopCode", "RowData.Row.ProductCatalog.DopCode");
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.Width = 110.0;
                    gridColumn.Name = "clmDopCode";
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                case ParameterType.GoodyName:
                    cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.GoodyName");
                    cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.GoodyName", "RowData.Row.ProductCatalog.GoodyName");
                    gridColumn.Header = new HeaderObj
                    {
                        Caption = Enumerations.GetEnumDescription(parameterType),
                        Column = gridColumn
                    };
                    gridColumn.Width = 250.0;
                    gridColumn.Name = "clmGoodyName";
                    gridColumn.HeaderTemplate = headerTemplate;
                    break;
                default:
                    throw new Exception("Неопределен тип параметра.");
            }
            gridColumn.Tag = new ColumnInfo
            {
                ParameterType = parameterType
            };
            // Every column except ManufacturerName uses its plain cell template for the last
            // selector slot. ManufacturerName has already set this slot to its manufacturer-picker
            // template.
            if (invalidStatusManufacturerEmptyTemplate == null)
            {
                invalidStatusManufacturerEmptyTemplate = cellDataTemplate;
            }
            gridColumn.CellTemplateSelector = new ProductCatalogTemplateSelector(cellDataTemplate, cellDataTemplate, cellModifiedDataTemplate, cellDataTemplate, cellDataTemplate, invalidStatusManufacturerEmptyTemplate);
            // Hiding or showing a column rebuilds the whole aggregate list, because
            // ProductCatalogAggregate.GetHiddenColumns reads column visibility from the grid.
            // Without this the states would go stale, since a hidden column no longer counts
            // toward Equal or Different.
            DependencyPropertyDescriptor.FromProperty(ColumnBase.VisibleProperty, typeof(GridColumn)).AddValueChanged(gridColumn, VisibleChanged);
            return gridColumn;
        }

        private void VisibleChanged(object sender, EventArgs e)
        {
            Reload(document);
            RefreshColumnButtons();
            OnNeedRefreshStateButtons();
        }

        private void CreateColumns()
        {
            // This is the position column. Its selector fills only the third slot, so a row gets
            // the position template only when the selector picks that slot; the other slots render
            // nothing. The column is kept in a local because its sort settings are forced again
            // after the saved layout is restored.
            GridColumn gridColumn = new GridColumn
            {
                FieldName = "Product.Position",
                AllowSorting = DefaultBoolean.False,
                Width = 80.0,
                Header = "",
                AllowResizing = DefaultBoolean.False,
                AllowMoving = DefaultBoolean.False,
                AllowGrouping = DefaultBoolean.False,
                AllowColumnFiltering = DefaultBoolean.False,
                Fixed = FixedStyle.Left,
                CellTemplateSelector = new ProductCatalogTemplateSelector(null, null, (DataTemplate)grid.FindResource("positionTemplate"), null, null, null)
            };
            grid.Columns.Add(gridColumn);
            // A hidden column that groups rows by state. With CustomColumnSort,
            // grid_CustomColumnSort orders the groups by the numeric value of ProductCatalogState
            // and not by the displayed text.
            grid.Columns.Add(new GridColumn
            {
                FieldName = "DisplayState",
                SortMode = ColumnSortMode.Custom,
                GroupIndex = 1,
                ShowInColumnChooser = false,
                Visible = false
            });
            DataTemplate statusEqualCellTemplate = CreateEqualStatusCellTemplate();
            DataTemplate statusAddCellTemplate = CreateAddStatusCellTemplate();
            DataTemplate statusDifferentlCellTemplate = CreateDifferentStatusCellTemplate();
            DataTemplate notEqualArticleEmptyTemplate = GetInvalidStatusArticleEmptyTemplate();
            DataTemplate notEqualManufacturerEmptyTemplate = GetInvalidStatusManufacturerEmptyTemplate();
            DataTemplate notEqualManufacturerSPRTemplate = GetInvalidStatusManufacturerSprTemplate();
            grid.Columns.Add(new GridColumn
            {
                Header = "",
                CellTemplateSelector = new ProductCatalogTemplateSelector(statusEqualCellTemplate, statusAddCellTemplate, statusDifferentlCellTemplate, notEqualArticleEmptyTemplate, notEqualManufacturerEmptyTemplate, notEqualManufacturerSPRTemplate),
                Width = 50.0,
                Fixed = FixedStyle.Left,
                AllowMoving = DefaultBoolean.False,
                AllowSorting = DefaultBoolean.False,
                AllowResizing = DefaultBoolean.False,
                AllowAutoFilter = false
            });
            grid.Columns.Add(CreateColumn(ParameterType.Article));
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer));
            grid.Columns.Add(CreateColumn(ParameterType.ArticleDT));
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode));
            grid.Columns.Add(CreateColumn(ParameterType.DopCode));
            grid.Columns.Add(CreateColumn(ParameterType.Name));
            // The GoodyName, Model, Brand and Trademark columns exist only in FormatDT mode. Code
            // that touches them must check ExistsColumn first, as WriteAllToDictionary does.
            if (productCatalogMode == ProductCatalogMode.FormatDT)
            {
                grid.Columns.Add(CreateColumn(ParameterType.GoodyName));
                grid.Columns.Add(CreateColumn(ParameterType.ProductModel));
                grid.Columns.Add(CreateColumn(ParameterType.ProductBrand));
                grid.Columns.Add(CreateColumn(ParameterType.Trademark));
            }
            DataTemplate headerTemplate = (DataTemplate)grid.FindResource("headerTmp");
            // Each configured user field gets its own column. The Tag carries the field name, so
            // the up-copy can find the value it belongs to.
            foreach (UserFieldSettings userFieldSettings in Context.GetUserFields())
            {
                DataTemplate cellDataTemplate = CreateEqualCellTemplate("RowData.Row.Product.UserFieldsObject." + userFieldSettings.FieldName);
                DataTemplate cellModifiedDataTemplate = CreateDifferentCellTemplate("RowData.Row.Product.UserFieldsObject." + userFieldSettings.FieldName, "RowData.Row.ProductCatalog.UserFieldsObject." + userFieldSettings.FieldName);
                GridColumn userFieldColumn = new GridColumn();
                userFieldColumn.Name = "clm" + userFieldSettings.FieldName;
                userFieldColumn.Header = new HeaderObj
                {
                    Caption = userFieldSettings.Caption,
                    Column = userFieldColumn
                };
                userFieldColumn.Width = 120.0;
                userFieldColumn.Tag = new ColumnInfo
                {
                    ParameterType = ParameterType.UserField,
                    UserFieldName = userFieldSettings.FieldName,
                    UserFieldType = userFieldSettings.FieldType
                };
                userFieldColumn.CellTemplateSelector = new ProductCatalogTemplateSelector(cellDataTemplate, cellDataTemplate, cellModifiedDataTemplate, cellDataTemplate, cellDataTemplate, cellDataTemplate);
                userFieldColumn.AllowAutoFilter = false;
                userFieldColumn.HeaderTemplate = headerTemplate;
                grid.Columns.Add(userFieldColumn);
                DependencyPropertyDescriptor.FromProperty(ColumnBase.VisibleProperty, typeof(GridColumn)).AddValueChanged(userFieldColumn, VisibleChanged);
            }
            // The restored layout may carry a sort on the position column. Clearing it after the
            // restore keeps rows in state-group order.
            GridHelper.RestoreLayout(GridLayoutView.ProductsCatalog, grid);
            gridColumn.SortOrder = ColumnSortOrder.None;
            gridColumn.AllowSorting = DefaultBoolean.False;
        }

        /// <summary>
        /// Templates are built from XAML text at runtime because the binding path is spliced into
        /// the markup. DataTemplate bindings cannot take their path from a parameter otherwise.
        /// </summary>
        public static object XamlParse(string xamlText, ParserContext parserContext)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xamlText);
            MemoryStream stream = new MemoryStream(bytes);
            return XamlReader.Load(stream, parserContext);
        }

        private DataTemplate CreateDifferentCellTemplate(string productPathBinding, string catalogPathBinding)
        {
            // In the format string, {0} is the specification value and {1} is the catalogue value.
            // Doubled braces are escapes that become literal markup-extension braces, so every
            // binding brace added here must be written twice. The catalogue row and the up buttons
            // follow ProductCatalogVisibility, which the position cell's arrow toggles.
            string text = string.Format("<DataTemplate>\r\n                    <Grid>\r\n                        <Grid.Resources>\r\n                            <converters:GridCellDataUpToHint x:Key=\"gridCellDataUpToHint\"/>\r\n                            <converters:GridCellDataDownToHint x:Key=\"gridCellDataDownToHint\"/>\r\n                            <converters:ProductCatalogCompareButtonVisibility x:Key=\"productCatalogCompareButtonVisibility\"/>\r\n                            <converters:ProductCatalogObjectToString x:Key=\"productCatalogObjectToString\"/>\r\n                            <converters:ProductCatalogWarningVisibilityConverter x:Key=\"productCatalogWarningVisibilityConverter\"/>\r\n                            <converters:ProductCatalogStatusToToolTipConverter x:Key=\"productCatalogStatusToToolTipConverter\"/>\r\n                            <converters:ProductCatalogParametersWrapperConverter x:Key=\"productCatalogParametersWrapperConverter\"/>\r\n                        </Grid.Resources>\r\n                        <Grid.RowDefinitions>\r\n                            <RowDefinition/>\r\n                            <RowDefinition/>\r\n                        </Grid.RowDefinitions>\r\n                        \r\n                        <Grid.ColumnDefinitions>\r\n                            <ColumnDefinition/>\r\n                            <ColumnDefinition Width=\"Auto\"/>\r\n                            <ColumnDefinition Width=\"Auto\"/>\r\n                        </Grid.ColumnDefinitions>\r\n\r\n                        <Border Grid.Row=\"0\" Grid.Column=\"0\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,0,0,0\" Background=\"White\">\r\n                            <Grid>\r\n                                <Grid.ColumnDefinitions>\r\n                                    <ColumnDefinition Width=\"Auto\"/>\r\n                                    <ColumnDefinition />\r\n                                </Grid.ColumnDefinitions>\r\n                                <TextBlock Grid.Column=\"1\" Text=\"{{Binding Path={0}, Converter={{StaticResource productCatalogObjectToString}}}}\" ToolTip=\"{{Binding Path={0}}}\" VerticalAlignment=\"Center\" Margin=\"3,0,3,0\" Foreground=\"Black\"/>\r\n                                <Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/warning_16x16.png\" Margin=\"4,0,4,0\">\r\n                                    <Image.Visibility>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogWarningVisibilityConverter}}\">\r\n                                                <MultiBinding.Bindings>\r\n                                                    <Binding Path=\"RowData.Row.Product\" />\r\n                                                    <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.Visibility>\r\n                                    <Image.ToolTip>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogStatusToToolTipConverter}}\">\r\n                                            <MultiBinding.Bindings>\r\n                                                <Binding Path=\"RowData.Row.Product\" />\r\n                                                <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.ToolTip>\r\n                                </Image>\r\n                            </Grid>\r\n                        </Border>\r\n                        <Border Grid.Row=\"0\" Grid.Column=\"1\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,0,0,0\">\r\n                            <Button Width=\"22\" Height=\"22\" Focusable=\"False\" Padding=\"0\" Margin=\"0,-1,-1,-1\" Command=\"{{Binding RowData.Row.ButtonCellDownCommand}}\" CommandParameter=\"{{Binding .}}\" ToolTip=\"{{Binding ., Converter={{StaticResource gridCellDataDownToHint}}}}\">\r\n                                <Image Width=\"12\" Height=\"12\" Source=\"Images/product_catalog_arrow_down_16x16.png\" Margin=\"0\"/>\r\n                            </Button>\r\n                        </Border>\r\n\r\n                        <Button Grid.Row=\"0\" Grid.RowSpan=\"2\" Grid.Column=\"2\" Width=\"22\" Margin=\"0,-1,-1,-1\" Focusable=\"False\" Padding=\"0\" ToolTip=\"Сравнить\" Content=\"...\" Visibility=\"{{Binding Column, Converter={{StaticResource productCatalogCompareButtonVisibility}}}}\" Command=\"{{Binding RowData.Row.ButtonCompareTextCommand}}\">\r\n                            <Button.CommandParameter>\r\n                                <MultiBinding Converter=\"{{StaticResource productCatalogParametersWrapperConverter}}\">\r\n                                     <Binding Path=\"Column\" />\r\n                                     <Binding RelativeSource=\"{{RelativeSource Self}}\" Path=\"DataContext\"/>\r\n                                </MultiBinding>\r\n                            </Button.CommandParameter>\r\n                        </Button>\r\n \r\n                        <Border Grid.Row=\"1\" Grid.Column=\"0\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,1,0,0\" Background=\"#FFFCFFDE\" Visibility=\"{{Binding Path=RowData.Row.ProductCatalogVisibility}}\">\r\n                            <Grid>\r\n                                <Grid.ColumnDefinitions>\r\n                                    <ColumnDefinition Width=\"Auto\"/>\r\n                                    <ColumnDefinition />\r\n                                </Grid.ColumnDefinitions>\r\n                                <TextBlock Grid.Column=\"1\" Text=\"{{Binding Path={1}, Converter={{StaticResource productCatalogObjectToString}}}}\" ToolTip=\"{{Binding Path={1}}}\" VerticalAlignment=\"Center\" Margin=\"3,0,3,0\" Foreground=\"Black\"/>\r\n                                <Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/warning_16x16.png\" Margin=\"4,0,4,0\">\r\n                                    <Image.Visibility>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogWarningVisibilityConverter}}\">\r\n                                                <MultiBinding.Bindings>\r\n                                                    <Binding Path=\"RowData.Row.ProductCatalog\" />\r\n                                                    <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.Visibility>\r\n                                    <Image.ToolTip>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogStatusToToolTipConverter}}\">\r\n                                            <MultiBinding.Bindings>\r\n                                                <Binding Path=\"RowData.Row.Product\" />\r\n                                                <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.ToolTip>\r\n                                </Image>\r\n                            </Grid>\r\n                        </Border>\r\n                        <Border Grid.Row=\"1\" Grid.Column=\"1\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,1,0,0\" Visibility=\"{{Binding Path=RowData.Row.ProductCatalogVisibility}}\">\r\n                            <Button Width=\"22\" Height=\"22\" Focusable=\"False\" Padding=\"0\" Margin=\"0,-1,-1,-1\" Command=\"{{Binding RowData.Row.ButtonCellUpCommand}}\" CommandParameter=\"{{Binding .}}\" ToolTip=\"{{Binding ., Converter={{StaticResource gridCellDataUpToHint}}}}\">\r\n                                <Image Width=\"12\" Height=\"12\" Source=\"Images/product_catalog_arrow_up_16x16.png\" Margin=\"0\"/>\r\n                            </Button>\r\n                        </Border>\r\n                    </Grid>\r\n                </DataTemplate>", productPathBinding, catalogPathBinding);
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            // The converters prefix resolves types in the DALRETRO assembly. If the assembly or
            // namespace is renamed, every runtime template fails to parse.
            parserContext.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");
            return (DataTemplate)XamlParse(text, parserContext);
        }

        private DataTemplate CreateEqualCellTemplate(string pathBinding)
        {
            // This template has one row for the specification value only. The "..." button passes
            // the column and the value through ProductCatalogParametersWrapperConverter to
            // ButtonTextCommand.
            string text = string.Format("<DataTemplate>\r\n                    <Grid>\r\n                        <Grid.Resources>\r\n                            <converters:ProductCatalogCompareButtonVisibility x:Key=\"productCatalogCompareButtonVisibility\"/>\r\n                            <converters:ProductCatalogObjectToString x:Key=\"productCatalogObjectToString\"/>\r\n                            <converters:ProductCatalogWarningVisibilityConverter x:Key=\"productCatalogWarningVisibilityConverter\"/>\r\n                            <converters:ProductCatalogStatusToToolTipConverter x:Key=\"productCatalogStatusToToolTipConverter\"/>\r\n                            <converters:ProductCatalogParametersWrapperConverter x:Key=\"productCatalogParametersWrapperConverter\"/>\r\n                        </Grid.Resources>\r\n                        \r\n                        <Grid.ColumnDefinitions>\r\n                            <ColumnDefinition/>\r\n                            <ColumnDefinition Width=\"Auto\"/>\r\n                        </Grid.ColumnDefinitions>\r\n\r\n                        <Border Grid.Row=\"0\" Grid.Column=\"0\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,0,0,0\" Background=\"White\">\r\n                            <Grid>\r\n                                <Grid.ColumnDefinitions>\r\n                                    <ColumnDefinition Width=\"Auto\"/>\r\n                                    <ColumnDefinition />\r\n                                </Grid.ColumnDefinitions>\r\n                                <TextBlock Grid.Column=\"1\" Text=\"{{Binding Path={0}, Converter={{StaticResource productCatalogObjectToString}}}}\" ToolTip=\"{{Binding Path={0}}}\" VerticalAlignment=\"Center\" Margin=\"3,0,3,0\" Foreground=\"Black\"/>\r\n                                <Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/warning_16x16.png\" Margin=\"4,0,4,0\">\r\n                                    <Image.Visibility>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogWarningVisibilityConverter}}\">\r\n                                                <MultiBinding.Bindings>\r\n                                                    <Binding Path=\"RowData.Row.Product\" />\r\n                                                    <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.Visibility>\r\n                                    <Image.ToolTip>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogStatusToToolTipConverter}}\">\r\n                                            <MultiBinding.Bindings>\r\n                                                <Binding Path=\"RowData.Row.Product\" />\r\n                                                <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.ToolTip>\r\n                                </Image>\r\n                            </Grid>\r\n                        </Border>\r\n                        \r\n                        <Button Grid.Row=\"0\"  Grid.Column=\"1\" Width=\"22\" Margin=\"0,-1,-1,-1\" Focusable=\"False\" Padding=\"0\" ToolTip=\"Просмотр\" Content=\"...\" Visibility=\"{{Binding Column, Converter={{StaticResource productCatalogCompareButtonVisibility}}}}\" Command=\"{{Binding RowData.Row.ButtonTextCommand}}\">\r\n                            <Button.CommandParameter>\r\n                                <MultiBinding Converter=\"{{StaticResource productCatalogParametersWrapperConverter}}\">\r\n                                     <Binding Path=\"Column\" />\r\n                                     <Binding Path=\"{0}\"/>\r\n                                </MultiBinding>\r\n                            </Button.CommandParameter>\r\n                        </Button>\r\n                    </Grid>\r\n                </DataTemplate>", pathBinding);
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            parserContext.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");
            return (DataTemplate)XamlParse(text, parserContext);
        }

        private DataTemplate CreateNotEqualManufacturerTemplate(string pathBinding)
        {
            string text = string.Format("<DataTemplate>\r\n                    <Grid>\r\n                        <Grid.Resources>\r\n                            <converters:ProductCatalogObjectToString x:Key=\"productCatalogObjectToString\"/>\r\n                            <converters:ProductCatalogWarningVisibilityConverter x:Key=\"productCatalogWarningVisibilityConverter\"/>\r\n                            <converters:ProductCatalogStatusToToolTipConverter x:Key=\"productCatalogStatusToToolTipConverter\"/>\r\n                        </Grid.Resources>\r\n                        \r\n                        <Grid.ColumnDefinitions>\r\n                            <ColumnDefinition/>\r\n                            <ColumnDefinition Width=\"Auto\"/>\r\n                        </Grid.ColumnDefinitions>\r\n\r\n                        <Border Grid.Row=\"0\" Grid.Column=\"0\" BorderBrush=\"#FFA8A7A7\" BorderThickness=\"0,0,0,0\" Background=\"White\">\r\n                            <Grid>\r\n                                <Grid.ColumnDefinitions>\r\n                                    <ColumnDefinition Width=\"Auto\"/>\r\n                                    <ColumnDefinition />\r\n                                </Grid.ColumnDefinitions>\r\n                                <TextBlock Grid.Column=\"1\" Text=\"{{Binding Path={0}, Converter={{StaticResource productCatalogObjectToString}}}}\" ToolTip=\"{{Binding Path={0}}}\" VerticalAlignment=\"Center\" Margin=\"3,0,3,0\" Foreground=\"Black\"/>\r\n                                <Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/warning_16x16.png\" Margin=\"4,0,4,0\">\r\n                                    <Image.Visibility>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogWarningVisibilityConverter}}\">\r\n                                                <MultiBinding.Bindings>\r\n                                                    <Binding Path=\"RowData.Row.Product\" />\r\n                                                    <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.Visibility>\r\n                                    <Image.ToolTip>\r\n                                        <MultiBinding Converter=\"{{StaticResource productCatalogStatusToToolTipConverter}}\">\r\n                                            <MultiBinding.Bindings>\r\n                                                <Binding Path=\"RowData.Row.Product\" />\r\n                                                <Binding Path=\"Column\" />\r\n                                            </MultiBinding.Bindings>\r\n                                        </MultiBinding>\r\n                                    </Image.ToolTip>\r\n                                </Image>\r\n                            </Grid>\r\n                        </Border>\r\n\r\n                        <Button Grid.Row=\"0\"  Grid.Column=\"1\" Width=\"22\" Margin=\"0,-1,-1,-1\" Focusable=\"False\" Padding=\"0\" ToolTip=\"Выбрать из справочника\" Content=\"...\" Command=\"{{Binding RowData.Row.ButtonSprManufacturerCommand}}\" CommandParameter=\"{{Binding .}}\"/>\r\n\r\n                    </Grid>\r\n                </DataTemplate>", pathBinding);
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            parserContext.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");
            return (DataTemplate)XamlParse(text, parserContext);
        }

        private DataTemplate CreateEqualStatusCellTemplate()
        {
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            return (DataTemplate)XamlParse("<DataTemplate>\r\n                    <Image Width=\"16\" Height=\"16\" Source=\"Images/product_catalog_check_16x16.png\" ToolTip=\"Данные товара соответствуют номенклатурному справочнику\"/>\r\n                </DataTemplate>", parserContext);
        }

        private DataTemplate GetInvalidStatusArticleEmptyTemplate()
        {
            return (DataTemplate)grid.FindResource("invalidStatusArticleEmptyTemplate");
        }

        private DataTemplate GetInvalidStatusManufacturerEmptyTemplate()
        {
            return (DataTemplate)grid.FindResource("invalidStatusManufacturerEmptyTemplate");
        }

        private DataTemplate GetInvalidStatusManufacturerSprTemplate()
        {
            return (DataTemplate)grid.FindResource("invalidStatusManufacturerSprTemplate");
        }

        private DataTemplate CreateAddStatusCellTemplate()
        {
            // This template has no binding placeholders and is passed straight to XamlParse, not
            // through string.Format. That is why its braces are single. Wrapping it in
            // string.Format would make the parse fail.
            ParserContext parserContext = new ParserContext(new XmlParserContext(null, null, null, XmlSpace.Preserve, Encoding.UTF8));
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            return (DataTemplate)XamlParse("<DataTemplate>\r\n                    <Button Name=\"btnAdd\" Grid.Row=\"0\" Grid.Column=\"1\"  Height=\"22\" Focusable=\"False\" Padding=\"0\" Margin=\"-1,-1,-1,-1\" Command=\"{Binding RowData.Row.ButtonAddCommand}\" CommandParameter=\"{Binding .}\" ToolTip=\"Добавить запись в номенклатурный справочник\">\r\n                                <Image Width=\"16\" Height=\"16\" Source=\"Images/product_catalog_add_16x16.png\" Margin=\"0\"/>\r\n                            </Button>\r\n                </DataTemplate>", parserContext);
        }

        private DataTemplate CreateDifferentStatusCellTemplate()
        {
            ParserContext parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            return (DataTemplate)XamlParse("<DataTemplate>\r\n                    <Grid>\r\n                        <Grid.RowDefinitions>\r\n                            <RowDefinition/>\r\n                            <RowDefinition/>\r\n                        </Grid.RowDefinitions>\r\n\r\n                            <Button Grid.Row=\"0\" Height=\"22\" Focusable=\"False\" Padding=\"0\" Margin=\"-1,-1,-1,-1\" Command=\"{Binding RowData.Row.ButtonRowDownCommand}\" CommandParameter=\"{Binding .}\" ToolTip=\"Перенести все данные в номенклатурный справочник\">\r\n                                <Image Width=\"17\" Height=\"17\" Source=\"Images/product_catalog_arrow_down_16x16.png\" Margin=\"0\"/>\r\n                            </Button>\r\n\r\n                            <Button Grid.Row=\"1\" Height=\"22\" Focusable=\"False\" Padding=\"0\" Margin=\"-1,-1,-1,-1\" Command=\"{Binding RowData.Row.ButtonRowUpCommand}\" CommandParameter=\"{Binding .}\" ToolTip=\"Перенести все данные в товар\" Visibility=\"{Binding Path=RowData.Row.ProductCatalogVisibility}\">\r\n                                <Image Width=\"18\" Height=\"18\" Source=\"Images/product_catalog_arrow_up_16x16.png\" Margin=\"0\"/>\r\n                            </Button>\r\n                    </Grid>\r\n                </DataTemplate>", parserContext);
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The arrow acts on the focused row, not on the row that was clicked. It depends on
            // the click having already moved focus to that row.
            ProductCatalogAggregate productCatalogAggregate = (ProductCatalogAggregate)view.FocusedRow;
            if (productCatalogAggregate == null)
            {
                return;
            }
            productCatalogAggregate.ProductCatalogVisibility = ((productCatalogAggregate.ProductCatalogVisibility == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click toggles the catalogue row, so that a single click can still
            // select the row.
            if (e.ClickCount != 2)
            {
                return;
            }
            // Both arguments are passed as null, which is allowed because the handler reads
            // neither sender nor args.
            Image_MouseLeftButtonUp(null, null);
        }

        public bool IsExistsRowStatusAdd()
        {
            // A row counts as addable only with a non-blank manufacturer and article. AddAll uses
            // the same filter, so a button enabled from this check never finds an empty batch.
            return productCatalogAggregateList.Any(delegate(ProductCatalogAggregate a)
            {
                return a.State == ProductCatalogState.Add && a.Product.Manufacturer != null && a.Product.Manufacturer.Trim().Length > 0 && a.Product.Article != null && a.Product.Article.Trim().Length > 0;
            });
        }

        public bool IsExistsRowStatusDifferent()
        {
            return productCatalogAggregateList.Any((ProductCatalogAggregate a) => a.State == ProductCatalogState.Different);
        }

        public event EventHandler NeedRefreshStateButtons;

        public void OnNeedRefreshStateButtons()
        {
            // The handler is copied to a local first so that a subscriber removed on another
            // thread cannot null it between the check and the call.
            EventHandler needRefreshStateButtons = NeedRefreshStateButtons;
            if (needRefreshStateButtons != null)
            {
                needRefreshStateButtons(this, new EventArgs());
            }
            RefreshColumnButtons();
        }

        private void RefreshColumnButtons()
        {
            bool enabled = IsExistsRowStatusDifferent();
            foreach (GridColumn gridColumn in grid.Columns)
            {
                if (gridColumn.Header is HeaderObj)
                {
                    ((HeaderObj)gridColumn.Header).IsEnabledButtons = enabled;
                }
            }
        }

        public void AddAll()
        {
            List<ProductCatalogAggregate> list = (from a in productCatalogAggregateList
                                                  where a.State == ProductCatalogState.Add && a.Product.Manufacturer != null && a.Product.Manufacturer.Trim().Length > 0 && a.Product.Article != null && a.Product.Article.Trim().Length > 0
                                                  select a).ToList<ProductCatalogAggregate>();
            // A code that is filled in but has no resolved tree or additional-code entry counts as
            // erroneous. The batch goes ahead only if the user confirms, and declining changes
            // nothing.
            if (list.Any((ProductCatalogAggregate a) => a.Product.TnvedCode != null && a.Product.TnvedCode.Trim().Length > 0 && a.Product.TnvedTree == null || a.Product.DopCode != null && a.Product.DopCode.Trim().Length > 0 && a.Product.TnvedDopCode == null) && !ShowWarning())
            {
                return;
            }
            list.ForEach(delegate (ProductCatalogAggregate i)
            {
                i.ProductCatalog = new DALRETRO.Domain.Models.Catalogs.ProductCatalog();
                ProductCatalogAggregate.AssignProductCatalogFromProduct(i.ProductCatalog, i.Product, grid);
                // This assumes ManufacturerObject is set for every addable row. A row with a
                // non-blank manufacturer but no ManufacturerObject would throw here partway
                // through the batch.
                i.ProductCatalog.ManufacturerID = i.ManufacturerObject.ManufacturerID;
                i.State = ProductCatalogState.Equal;
                i.Product.IsExistsInNomenclature = true;
            });
            List<DALRETRO.Domain.Models.Catalogs.ProductCatalog> collection = (from a in list
                                                                          select a.ProductCatalog).ToList<DALRETRO.Domain.Models.Catalogs.ProductCatalog>();
            // Only the new catalogue records are saved. Reload then rebuilds the aggregates from
            // the database so that the states are recalculated.
            productCatalogContext.SaveProductCatalog(collection);
            Reload(document);
            OnNeedRefreshStateButtons();
            IsSyncDetected = true;
        }

        public void WriteAllToDictionary()
        {
            List<ProductCatalogAggregate> list = (from a in productCatalogAggregateList
                                                  where a.State == ProductCatalogState.Different
                                                  select a).ToList<ProductCatalogAggregate>();
            if (list.Any((ProductCatalogAggregate a) => a.Product.TnvedCode != null && a.Product.TnvedCode.Trim().Length > 0 && a.Product.TnvedTree == null || a.Product.DopCode != null && a.Product.DopCode.Trim().Length > 0 && a.Product.TnvedDopCode == null) && !ShowWarning())
            {
                return;
            }
            bool showMessage = false;
            // Rows are grouped by shared catalogue record. One catalogue entry can match several
            // specification goods, and a value is written to it only when every Different row in
            // the group agrees. For example, if two goods share a record and have Model "A" and
            // "B", Model is skipped for that record and the message is shown.
            List<IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate>> catalogGroups = (from a in productCatalogAggregateList
                                                                                                         join l in (from b in list
                                                                                                                    select b.ProductCatalog).Distinct<DALRETRO.Domain.Models.Catalogs.ProductCatalog>() on a.ProductCatalog equals l
                                                                                                         group a by a.ProductCatalog into g
                                                                                                         select g).ToList<IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate>>();
            // Columns hidden through "Исключить из синхронизации" are neither compared nor copied.
            List<ColumnInfo> hiddenColumns = ProductCatalogAggregate.GetHiddenColumns(grid);
            errorsNavigator.BeginUpdate();
            try
            {
                foreach (IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate> grouping in catalogGroups)
                {
                    bool allAgree = true;
                    List<ProductCatalogAggregate> lst = (from a in grouping
                                                         where a.State == ProductCatalogState.Different
                                                         select a).ToList<ProductCatalogAggregate>();
                    List<ProductCatalogAggregate> lstAggregate = grouping.ToList<ProductCatalogAggregate>();
                    // The first Different row supplies the value. The group came from a Different
                    // row's catalogue record, so lst is never empty.
                    ProductCatalogAggregate firstItem = lst.First<ProductCatalogAggregate>();
                    if (!hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.ArticleDT))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.ArticleDT == firstItem.Product.ArticleDT))
                        {
                            firstItem.ProductCatalog.ArticleDT = firstItem.Product.ArticleDT;
                            // The agreed value is also written to every specification row in the
                            // group, including rows that were not Different, so that they stay
                            // matched to the catalogue record.
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.ArticleDT = firstItem.Product.ArticleDT;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (ProductCatalogAggregate.ExistsColumn(grid, ParameterType.ProductModel) && !hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.ProductModel))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Model == firstItem.Product.Model))
                        {
                            firstItem.ProductCatalog.Model = firstItem.Product.Model;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Model = firstItem.Product.Model;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (ProductCatalogAggregate.ExistsColumn(grid, ParameterType.ProductBrand) && !hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.ProductBrand))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Brand == firstItem.Product.Brand))
                        {
                            firstItem.ProductCatalog.Brand = firstItem.Product.Brand;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Brand = firstItem.Product.Brand;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    // Trademark, like Model, Brand and GoodyName, is checked for existence as well,
                    // because those columns are missing outside FormatDT mode.
                    if (ProductCatalogAggregate.ExistsColumn(grid, ParameterType.Trademark) && !hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.Trademark))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Trademark == firstItem.Product.Trademark))
                        {
                            firstItem.ProductCatalog.Trademark = firstItem.Product.Trademark;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Trademark = firstItem.Product.Trademark;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (!hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.Name))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Name == firstItem.Product.Name))
                        {
                            firstItem.ProductCatalog.Name = firstItem.Product.Name;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Name = firstItem.Product.Name;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (!hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.TnvedCode))
                    {
                        // The code and its resolved tree must agree together. The same text with
                        // different trees counts as a conflict.
                        if (lst.All((ProductCatalogAggregate a) => a.Product.TnvedCode == firstItem.Product.TnvedCode && a.Product.TnvedTree == firstItem.Product.TnvedTree))
                        {
                            firstItem.ProductCatalog.TnvedTree = firstItem.Product.TnvedTree;
                            firstItem.ProductCatalog.TnvedCode = firstItem.Product.TnvedCode;
                            firstItem.ProductCatalog.TnvedUnit = firstItem.Product.TnvedUnit;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.TnvedTree = firstItem.Product.TnvedTree;
                                i.Product.TnvedCode = firstItem.Product.TnvedCode;
                                i.Product.TnvedUnit = firstItem.Product.TnvedUnit;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (!hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.DopCode))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.DopCode == firstItem.Product.DopCode && a.Product.TnvedDopCode == firstItem.Product.TnvedDopCode))
                        {
                            firstItem.ProductCatalog.TnvedDopCode = firstItem.Product.TnvedDopCode;
                            firstItem.ProductCatalog.DopCode = firstItem.Product.DopCode;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.TnvedDopCode = firstItem.Product.TnvedDopCode;
                                i.Product.DopCode = firstItem.Product.DopCode;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    if (ProductCatalogAggregate.ExistsColumn(grid, ParameterType.GoodyName) && !hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.GoodyName))
                    {
                        if (lst.All((ProductCatalogAggregate a) => a.Product.GoodyName == firstItem.Product.GoodyName))
                        {
                            firstItem.ProductCatalog.GoodyName = firstItem.Product.GoodyName;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.GoodyName = firstItem.Product.GoodyName;
                            });
                        }
                        else
                        {
                            showMessage = true;
                            allAgree = false;
                        }
                    }
                    // User fields are read from the configuration settings. CreateColumns builds
                    // its columns from Context.GetUserFields.
                    foreach (UserFieldSettings userField in UserFieldsHelper.ConfigurationManager.Settings)
                    {
                        if (!hiddenColumns.Any((ColumnInfo a) => a.ParameterType == ParameterType.UserField && a.UserFieldName == userField.FieldName))
                        {
                            if (lst.All((ProductCatalogAggregate a) => UserFieldsHelper.IsEqualUserField(firstItem.Product.UserFieldsObject, a.Product.UserFieldsObject, userField.FieldName)))
                            {
                                object userFieldValue = UserFieldsHelper.GetData(firstItem.Product.UserFieldsObject, userField.FieldName, false);
                                UserFieldsHelper.SetData(firstItem.ProductCatalog.UserFieldsObject, userField.FieldName, userFieldValue);
                                lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                                {
                                    UserFieldsHelper.SetData(i.Product.UserFieldsObject, userField.FieldName, userFieldValue);
                                });
                            }
                            else
                            {
                                showMessage = true;
                                allAgree = false;
                            }
                        }
                    }
                    // Rows are marked Equal only when no visible parameter conflicted. Otherwise
                    // they stay Different, even though the fields that agreed were already
                    // written.
                    if (allAgree)
                    {
                        lst.ToList<ProductCatalogAggregate>().ForEach(delegate (ProductCatalogAggregate i)
                        {
                            i.State = ProductCatalogState.Equal;
                        });
                    }
                }
            }
            finally
            {
                // EndUpdate runs even if a copy throws, so the errors navigator is not left in
                // update mode.
                errorsNavigator.EndUpdate();
            }
            // Distinct stops a shared catalogue record from being saved once for each matching
            // good.
            List<DALRETRO.Domain.Models.Catalogs.ProductCatalog> aggregates = (from a in list
                                                                          select a.ProductCatalog).Distinct<DALRETRO.Domain.Models.Catalogs.ProductCatalog>().ToList<DALRETRO.Domain.Models.Catalogs.ProductCatalog>();
            productCatalogContext.SaveProductCatalog(aggregates);
            Reload(document);
            OnNeedRefreshStateButtons();
            IsSyncDetected = true;
            if (showMessage)
            {
                // The message is shown after the save and reload, so the fields that agreed have
                // already been saved when the user sees it.
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Среди товаров спецификации содержатся различные значения параметров.\r\nГрупповая синхронизация в справочник по этим параметрам не произведена.\r\nПримените верное значение по отдельному товару.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public void WriteAllToSpecification()
        {
            List<ProductCatalogAggregate> list = (from a in productCatalogAggregateList
                                                  where a.State == ProductCatalogState.Different
                                                  select a).ToList<ProductCatalogAggregate>();
            // This checks the catalogue side, because the catalogue values flow into the
            // specification here.
            if (list.Any((ProductCatalogAggregate a) => a.ProductCatalog.TnvedCode != null && a.ProductCatalog.TnvedCode.Trim().Length > 0 && a.ProductCatalog.TnvedTree == null || a.ProductCatalog.DopCode != null && a.ProductCatalog.DopCode.Trim().Length > 0 && a.ProductCatalog.TnvedDopCode == null) && !ShowWarning())
            {
                return;
            }
            errorsNavigator.BeginUpdate();
            try
            {
                list.ForEach(delegate (ProductCatalogAggregate i)
                {
                    // Nothing is saved to the catalogue here. Only the specification goods change,
                    // and the rows are marked Equal in memory before the reload.
                    ProductCatalogAggregate.AssignProductFromProductCatalog(i.Product, i.ProductCatalog, grid);
                    i.State = ProductCatalogState.Equal;
                });
            }
            finally
            {
                errorsNavigator.EndUpdate();
            }
            Reload(document);
            OnNeedRefreshStateButtons();
            IsSyncDetected = true;
        }

        private void grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            ProductCatalogAggregate productCatalogAggregate = productCatalogAggregateList[e.ListSourceRowIndex1];
            ProductCatalogAggregate productCatalogAggregate2 = productCatalogAggregateList[e.ListSourceRowIndex2];
            e.Result = Comparer<int>.Default.Compare((int)productCatalogAggregate.State, (int)productCatalogAggregate2.State);
            e.Handled = true;
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image image = (Image)sender;
            ToolTip toolTip = (ToolTip)image.ToolTip;
            Dispatcher.BeginInvoke(new Action(delegate
            {
                toolTip.IsOpen = true;
            }), new object[0]);
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            ((ToolTip)((Image)sender).ToolTip).IsOpen = false;
        }

        private void ButtonColumnDown_Click(object sender, RoutedEventArgs e)
        {
            // Copying into the catalogue requires edit permission. The up direction
            // (ButtonColumnUp_Click) does not check it.
            if (!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this)))
            {
                return;
            }
            GridColumn gridColumn = (GridColumn)((Button)sender).Tag;
            ColumnInfo columnInfo = gridColumn.Tag as ColumnInfo;
            List<ProductCatalogAggregate> list = (from a in productCatalogAggregateList
                                                  where a.State == ProductCatalogState.Different
                                                  select a).ToList<ProductCatalogAggregate>();
            bool showMessage = false;
            bool warningAccepted = false;
            List<IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate>> groups = (from a in productCatalogAggregateList
                                                                                                          join l in (from b in list
                                                                                                                     select b.ProductCatalog).Distinct<DALRETRO.Domain.Models.Catalogs.ProductCatalog>() on a.ProductCatalog equals l
                                                                                                          group a by a.ProductCatalog into g
                                                                                                          select g).ToList<IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate>>();
            foreach (IGrouping<DALRETRO.Domain.Models.Catalogs.ProductCatalog, ProductCatalogAggregate> grouping in groups)
            {
                List<ProductCatalogAggregate> lst = (from a in grouping
                                                     where a.State == ProductCatalogState.Different
                                                     select a).ToList<ProductCatalogAggregate>();
                List<ProductCatalogAggregate> lstAggregate = grouping.ToList<ProductCatalogAggregate>();
                ProductCatalogAggregate firstItem = lst.First<ProductCatalogAggregate>();
                // A cast-null Tag would throw here. Header buttons exist only on columns whose Tag
                // is a ColumnInfo.
                switch (columnInfo.ParameterType)
                {
                    case ParameterType.ArticleDT:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.ArticleDT == firstItem.Product.ArticleDT))
                        {
                            firstItem.ProductCatalog.ArticleDT = firstItem.Product.ArticleDT;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.ArticleDT = firstItem.Product.ArticleDT;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.ProductModel:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Model == firstItem.Product.Model))
                        {
                            firstItem.ProductCatalog.Model = firstItem.Product.Model;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Model = firstItem.Product.Model;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.ProductBrand:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Brand == firstItem.Product.Brand))
                        {
                            firstItem.ProductCatalog.Brand = firstItem.Product.Brand;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Brand = firstItem.Product.Brand;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.Trademark:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Trademark == firstItem.Product.Trademark))
                        {
                            firstItem.ProductCatalog.Trademark = firstItem.Product.Trademark;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Trademark = firstItem.Product.Trademark;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.Name:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.Name == firstItem.Product.Name))
                        {
                            firstItem.ProductCatalog.Name = firstItem.Product.Name;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.Name = firstItem.Product.Name;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.TnvedCode:
                        // The warning is asked once, at the first group, before anything is written.
                        if (!warningAccepted && list.Any((ProductCatalogAggregate a) => a.Product.TnvedCode != null && a.Product.TnvedCode.Trim().Length > 0 && a.Product.TnvedTree == null) && !(warningAccepted = ShowWarning()))
                        {
                            return;
                        }
                        if (lst.All((ProductCatalogAggregate a) => a.Product.TnvedCode == firstItem.Product.TnvedCode && a.Product.TnvedTree == firstItem.Product.TnvedTree))
                        {
                            firstItem.ProductCatalog.TnvedTree = firstItem.Product.TnvedTree;
                            firstItem.ProductCatalog.TnvedCode = firstItem.Product.TnvedCode;
                            firstItem.ProductCatalog.TnvedUnit = firstItem.Product.TnvedUnit;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.TnvedTree = firstItem.Product.TnvedTree;
                                i.Product.TnvedCode = firstItem.Product.TnvedCode;
                                i.Product.TnvedUnit = firstItem.Product.TnvedUnit;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.DopCode:
                        if (!warningAccepted && list.Any((ProductCatalogAggregate a) => a.Product.DopCode != null && a.Product.DopCode.Trim().Length > 0 && a.Product.TnvedDopCode == null) && !(warningAccepted = ShowWarning()))
                        {
                            return;
                        }
                        if (lst.All((ProductCatalogAggregate a) => a.Product.DopCode == firstItem.Product.DopCode && a.Product.TnvedDopCode == firstItem.Product.TnvedDopCode))
                        {
                            firstItem.ProductCatalog.TnvedDopCode = firstItem.Product.TnvedDopCode;
                            firstItem.ProductCatalog.DopCode = firstItem.Product.DopCode;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.TnvedDopCode = firstItem.Product.TnvedDopCode;
                                i.Product.DopCode = firstItem.Product.DopCode;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.GoodyName:
                        if (lst.All((ProductCatalogAggregate a) => a.Product.GoodyName == firstItem.Product.GoodyName))
                        {
                            firstItem.ProductCatalog.GoodyName = firstItem.Product.GoodyName;
                            lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                            {
                                i.Product.GoodyName = firstItem.Product.GoodyName;
                            });
                        }
                        else
                        {
                            showMessage = true;
                        }
                        break;
                    case ParameterType.UserField:
                        // Only this column's user field is synced, as in the up direction.
                        foreach (UserFieldSettings userField in UserFieldsHelper.ConfigurationManager.Settings.Where((UserFieldSettings s) => s.FieldName == columnInfo.UserFieldName))
                        {
                            if (lst.All((ProductCatalogAggregate a) => UserFieldsHelper.IsEqualUserField(firstItem.Product.UserFieldsObject, a.Product.UserFieldsObject, userField.FieldName)))
                            {
                                object userFieldValue = UserFieldsHelper.GetData(firstItem.Product.UserFieldsObject, userField.FieldName, false);
                                UserFieldsHelper.SetData(firstItem.ProductCatalog.UserFieldsObject, userField.FieldName, userFieldValue);
                                lstAggregate.ForEach(delegate (ProductCatalogAggregate i)
                                {
                                    UserFieldsHelper.SetData(i.Product.UserFieldsObject, userField.FieldName, userFieldValue);
                                });
                            }
                            else
                            {
                                showMessage = true;
                            }
                        }
                        break;
                    default:
                        throw new Exception("Неопределен тип параметра.");
                }
            }
            // The list is not made distinct, so a shared catalogue record can appear more than
            // once in the save. Rows keep their state until Reload recalculates it.
            List<DALRETRO.Domain.Models.Catalogs.ProductCatalog> aggregates = (from a in list
                                                                          select a.ProductCatalog).ToList<DALRETRO.Domain.Models.Catalogs.ProductCatalog>();
            productCatalogContext.SaveProductCatalog(aggregates);
            Reload(document);
            OnNeedRefreshStateButtons();
            IsSyncDetected = true;
            if (showMessage)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Среди товаров спецификации содержатся различные значения параметров.\r\nГрупповая синхронизация в справочник по этим параметрам не произведена.\r\nПримените верное значение по отдельному товару.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void ButtonColumnUp_Click(object sender, RoutedEventArgs e)
        {
            GridColumn gridColumn = (GridColumn)((Button)sender).Tag;
            ColumnInfo columnInfo = gridColumn.Tag as ColumnInfo;
            List<ProductCatalogAggregate> list = (from a in productCatalogAggregateList
                                                  where a.State == ProductCatalogState.Different
                                                  select a).ToList<ProductCatalogAggregate>();
            switch (columnInfo.ParameterType)
            {
                case ParameterType.Article:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.Article = i.ProductCatalog.Article;
                    });
                    break;
                case ParameterType.ArticleDT:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.ArticleDT = i.ProductCatalog.ArticleDT;
                    });
                    break;
                case ParameterType.Manufacturer:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        // This copies the Manufacturer property only. Dead code for now: Article
                        // and ManufacturerName have no HeaderObj header, so no button reaches
                        // these cases.
                        i.Product.Manufacturer = i.ProductCatalog.Manufacturer;
                    });
                    break;
                case ParameterType.ProductModel:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.Model = i.ProductCatalog.Model;
                    });
                    break;
                case ParameterType.ProductBrand:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.Brand = i.ProductCatalog.Brand;
                    });
                    break;
                case ParameterType.Trademark:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.Trademark = i.ProductCatalog.Trademark;
                    });
                    break;
                case ParameterType.Name:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.Name = i.ProductCatalog.Name;
                    });
                    break;
                case ParameterType.TnvedCode:
                    if (list.Any((ProductCatalogAggregate a) => a.ProductCatalog.TnvedCode != null && a.ProductCatalog.TnvedCode.Trim().Length > 0 && a.ProductCatalog.TnvedTree == null) && !ShowWarning())
                    {
                        return;
                    }
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.TnvedTree = i.ProductCatalog.TnvedTree;
                        i.Product.TnvedCode = i.ProductCatalog.TnvedCode;
                        i.Product.TnvedUnit = i.ProductCatalog.TnvedUnit;
                    });
                    break;
                case ParameterType.DopCode:
                    if (list.Any((ProductCatalogAggregate a) => a.ProductCatalog.DopCode != null && a.ProductCatalog.DopCode.Trim().Length > 0 && a.ProductCatalog.TnvedDopCode == null) && !ShowWarning())
                    {
                        return;
                    }
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.TnvedDopCode = i.ProductCatalog.TnvedDopCode;
                        i.Product.DopCode = i.ProductCatalog.DopCode;
                    });
                    break;
                case ParameterType.GoodyName:
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        i.Product.GoodyName = i.ProductCatalog.GoodyName;
                    });
                    break;
                case ParameterType.UserField:
                    // As in the down direction, only this column's user field is copied.
                    list.ForEach(delegate (ProductCatalogAggregate i)
                    {
                        object userFieldValue = UserFieldsHelper.GetData(i.ProductCatalog.UserFieldsObject, columnInfo.UserFieldName, false);
                        UserFieldsHelper.SetData(i.Product.UserFieldsObject, columnInfo.UserFieldName, userFieldValue);
                    });
                    break;
                default:
                    throw new Exception("Неопределен тип параметра.");
            }
            List<DALRETRO.Domain.Models.Catalogs.ProductCatalog> aggregates = (from a in list
                                                                          select a.ProductCatalog).ToList<DALRETRO.Domain.Models.Catalogs.ProductCatalog>();
            // The catalogue records are saved here even though only specification values changed.
            productCatalogContext.SaveProductCatalog(aggregates);
            Reload(document);
            OnNeedRefreshStateButtons();
            IsSyncDetected = true;
        }

        private void linkDict_Click(object sender, RoutedEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(WindowHelper.GetWindow(this)))
            {
                return;
            }
            ProductCatalogAggregate productCatalogAggregate = (ProductCatalogAggregate)((Hyperlink)sender).Tag;
            Window window = new EditNomenclatureWindow(productCatalogAggregate.ProductCatalog, true);
            window.Title = "Правка";
            window.Owner = WindowHelper.GetWindow(this);
            if (window.ShowDialog() != true)
            {
                return;
            }
            // The record is marked Update so that SaveProductCatalogByID writes it as an existing
            // record.
            productCatalogAggregate.ProductCatalog.State = PersistentState.Modified;
            productCatalogContext.SaveProductCatalogByID(productCatalogAggregate.ProductCatalog);
            Reload(document);
            OnNeedRefreshStateButtons();
        }

        public bool ShowWarning()
        {
            return DXMessageBox.Show(WindowHelper.GetWindow(this), "Вы пытаетесь применить данные, содержащие ошибки. Продолжить?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
        }

        private void view_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType != GridMenuType.Column)
            {
                return;
            }
            // The column is kept so that the hide item, clicked later, knows which column the menu
            // was opened on.
            activeColumn = (GridColumn)e.MenuInfo.Column;
            if (itemHideColumn == null)
            {
                return;
            }
            // Article and ManufacturerName cannot be excluded, because they identify the match.
            // Columns without a ColumnInfo Tag, such as the status and position columns, never
            // offer the item.
            itemHideColumn.IsVisible = (activeColumn.Tag != null && ((ColumnInfo)activeColumn.Tag).ParameterType != ParameterType.Manufacturer && ((ColumnInfo)activeColumn.Tag).ParameterType != ParameterType.Article);
        }

        private readonly ProductCatalogMode productCatalogMode;

        private readonly DALRETRO.AppServices.ProductCatalogContext productCatalogContext;

        private readonly ErrorsNavigator errorsNavigator;

        private BarButtonItem itemHideColumn;

        private readonly DocHeader document;

        private ProductCatalogAggregateList productCatalogAggregateList;

        private GridColumn activeColumn;
    }
}
