/*
 * Handles mouse input on the product grid and builds cell edit templates from XAML text. A
 * right-click selects the cell under the pointer. A left press on the row indicator header offers
 * to clear sorting. A left release on a border or path shape flips a checkbox cell in one step.
 * The four template builders share one layout: an error icon in an auto-sized first column, and an
 * editor named PART_Editor in the second column. Both parts bind to RowData.Row, the editor to the
 * given property and the icon to that property's "_Error" companion.
 */
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DALRETRO.CommonControls;
using DALRETRO.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor
    {
        /// <summary>
        /// Passes the grid's selection change on with a null sender and null arguments, so
        /// subscribers must read the selection from the grid themselves.
        /// </summary>
        private void VProductsEditor_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(null, null);
        }

        /// <summary>
        /// Raised only from VProductsEditor_SelectionChanged, and always with null arguments.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Makes a right-click on an unselected cell replace the whole selection with that one
        /// cell, while a right-click inside the current selection leaves it intact.
        /// </summary>
        private void View_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit info comes from OriginalSource, the deepest element under the pointer, rather
            // than from the sender.
            var hi = ((TableView) grid.View).CalcHitInfo((DependencyObject) e.OriginalSource);
            if (hi != null)
            {
                // Only data cells count: a hit on a header or an empty area, a hit with no column,
                // or a hit on row handle -1 does nothing.
                if (hi.InRowCell && hi.RowHandle != -1 && hi.Column != null)
                {
                    // Skipping this branch for cells that are already selected keeps a multi-cell
                    // selection alive for the right-click.
                    var isCellSelected = ((TableView) grid.View).IsCellSelected(hi.RowHandle, hi.Column);
                    if (!isCellSelected)
                    {
                        ((TableView) grid.View).ClearSelection();
                        ((TableView) grid.View).SelectCell(hi.RowHandle, hi.Column);
                    }
                }
            }
        }

        /// <summary>
        /// A left press inside the row indicator header asks whether to reset sorting; the event is
        /// not marked handled, so the grid still receives it.
        /// </summary>
        private void View_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The type test means the cast and the parent search run only for visual elements; a
            // non-visual source, such as a text run, is ignored.
            if (e.OriginalSource is Visual || e.OriginalSource is Visual3D)
            {
                // The search walks up through the ancestors, so a press on any element inside the
                // indicator header counts.
                var indicator = LayoutHelper.FindParentObject<IndicatorColumnHeader>((DependencyObject) e.OriginalSource);
                if (indicator != null)
                    if (DXMessageBox.Show(this.GetWindow(), "Выполнить сортировку?", "Внимание!",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The stored sort list is emptied together with the grid's own sorting.
                        prevSortInfoList.Clear();
                        grid.ClearSorting();
                        return;
                    }
            }
        }

        /// <summary>
        /// Lets a checkbox cell change on a single click: the release opens the editor, flips its
        /// value and closes it again.
        /// </summary>
        private void View_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border || e.OriginalSource is System.Windows.Shapes.Path)
            {
                ((TableView) grid.View).ShowEditor();
                // The editor opened for the current cell is treated as a checkbox only when it is
                // a CheckEdit; for any other editor type it stays open and nothing else happens.
                var editor = ((TableView) grid.View).ActiveEditor as CheckEdit;
                if (editor != null)
                {
                    // A read-only checkbox is left open and the event is not handled, so the value
                    // never changes.
                    if (editor.IsReadOnly)
                        return;
                    // Both null and false become true, and true becomes false; an indeterminate
                    // box therefore turns checked.
                    editor.IsChecked = !(editor.IsChecked == true);
                    ((TableView) grid.View).CloseEditor();
                    // Marks the release as handled so it is not routed further once the toggle has
                    // been applied.
                    e.Handled = true;
                }
            }
        }

        #region Создание шаблонов полей

        /// <summary>
        /// Builds an integer cell template with VIntEdit bound to NumericValue and null input
        /// allowed. For property "Qty" it binds RowData.Row.Qty, and RowData.Row.Qty_Error drives
        /// the icon. The property is pasted unescaped into XAML, so it must be a plain binding
        /// path; quotes or braces would make parsing fail.
        /// </summary>
        private DataTemplate CreateIntEditTemplate(string property)
        {
            var content = "<DataTemplate>\r\n" +
                          "<Grid>\r\n" +
                          "<Grid.Resources>\r\n" +
                          "<converters:StringErrorToVisibility x:Key=\"stringErrorToVisibility\"/>\r\n" +
                          "</Grid.Resources>\r\n" +
                          "<Grid.ColumnDefinitions>\r\n" +
                          "<ColumnDefinition Width=\"Auto\"/>\r\n" +
                          "<ColumnDefinition />\r\n" +
                          "</Grid.ColumnDefinitions>\r\n" +
                          "<Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/error_16x16.png\" Margin=\"4,0,4,0\" ToolTip=\"{Binding Path=RowData.Row." + property + "_Error}\" Visibility=\"{Binding Path=RowData.Row." + property + "_Error, Converter={StaticResource stringErrorToVisibility}}\"/>\r\n"+
                          "<common:VIntEdit Grid.Column=\"1\" x:Name=\"PART_Editor\" NumericValue=\"{Binding Path=RowData.Row." + property +
                          "}\" AllowNullInput=\"True\"/>\r\n" +
                          "</Grid>\r\n" +
                          "</DataTemplate>";

            // The XAML text declares no xmlns attributes, so every prefix it uses must be
            // registered in this context.
            var context = new ParserContext();
            // Type mapping uses no preloaded assemblies; types resolve only through the prefix
            // mappings below.
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            // The "common" and "converters" prefixes point into the DALRETRO assembly by name;
            // renaming the assembly or moving VIntEdit or StringErrorToVisibility out of these
            // namespaces breaks parsing at runtime, not at compile time.
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");
            context.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");

            // Each call parses the text again and returns a new template; the grid finds the
            // in-place editor by its PART_Editor name.
            return (DataTemplate) XamlReader.Parse(content, context);
        }

        /// <summary>
        /// Same layout as the integer template, but with VNumericEdit. maxDecimalCount is written
        /// as decimal text, so 2 becomes MaxDecimalCount="2". MaxLength is fixed at 31 characters.
        /// </summary>
        private DataTemplate CreateNumericEditTemplate(string property, int maxDecimalCount)
        {
            var content = "<DataTemplate>\r\n" +
                          "<Grid>\r\n" +
                          "<Grid.Resources>\r\n" +
                          "<converters:StringErrorToVisibility x:Key=\"stringErrorToVisibility\"/>\r\n" +
                          "</Grid.Resources>\r\n" +
                          "<Grid.ColumnDefinitions>\r\n" +
                          "<ColumnDefinition Width=\"Auto\"/>\r\n" +
                          "<ColumnDefinition />\r\n" +
                          "</Grid.ColumnDefinitions>\r\n" +
                          "<Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/error_16x16.png\" Margin=\"4,0,4,0\" ToolTip=\"{Binding Path=RowData.Row." +
                          property + "_Error}\" Visibility=\"{Binding Path=RowData.Row." + property +
                          "_Error, Converter={StaticResource stringErrorToVisibility}}\"/>\r\n" +
                          "<common:VNumericEdit Grid.Column=\"1\" x:Name=\"PART_Editor\" NumericValue=\"{Binding Path=RowData.Row." + property + 
                          "}\" MaxLength=\"31\" MaxDecimalCount=\"" + maxDecimalCount + "\" AllowNullInput=\"True\"/>\r\n" +
                          "</Grid>\r\n" +
                          "</DataTemplate>";

            var context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");
            context.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");

            // A fresh template is returned on every call, so nothing is cached between columns.
            return (DataTemplate) XamlReader.Parse(content, context);
        }

        /// <summary>
        /// Date variant: VDateEdit binds through EditValue instead of NumericValue, and it does not
        /// set AllowNullInput.
        /// </summary>
        private DataTemplate CreateDateEditTemplate(string property)
        {
            var content = "<DataTemplate>\r\n" +
                          "<Grid>\r\n" +
                          "<Grid.Resources>\r\n" +
                          "<converters:StringErrorToVisibility x:Key=\"stringErrorToVisibility\"/>\r\n" +
                          "</Grid.Resources>\r\n" +
                          "<Grid.ColumnDefinitions>\r\n" +
                          "<ColumnDefinition Width=\"Auto\"/>\r\n" +
                          "<ColumnDefinition />\r\n" +
                          "</Grid.ColumnDefinitions>\r\n" +
                          "<Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/error_16x16.png\" Margin=\"4,0,4,0\" ToolTip=\"{Binding Path=RowData.Row." +
                          property + "_Error}\" Visibility=\"{Binding Path=RowData.Row." + property +
                          "_Error, Converter={StaticResource stringErrorToVisibility}}\"/>\r\n" +
                          "<common:VDateEdit Grid.Column=\"1\" x:Name=\"PART_Editor\" EditValue=\"{Binding Path=RowData.Row." + property + "}\"/>\r\n" +
                          "</Grid>\r\n" +
                          "</DataTemplate>";

            var context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("common", "clr-namespace:DALRETRO.CommonControls;assembly=DALRETRO");
            context.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");

            return (DataTemplate) XamlReader.Parse(content, context);
        }

        /// <summary>
        /// Text variant: uses the DevExpress TextEdit bound through EditValue instead of a DALRETRO
        /// control.
        /// </summary>
        private DataTemplate CreateTextEditTemplate(string property)
        {
            var content = "<DataTemplate>\r\n" +
                          "<Grid>\r\n" +
                          "<Grid.Resources>\r\n" +
                          "<converters:StringErrorToVisibility x:Key=\"stringErrorToVisibility\"/>\r\n" +
                          "</Grid.Resources>\r\n" +
                          "<Grid.ColumnDefinitions>\r\n" +
                          "<ColumnDefinition Width=\"Auto\"/>\r\n" +
                          "<ColumnDefinition />\r\n" +
                          "</Grid.ColumnDefinitions>\r\n" +
                          "<Image Grid.Column=\"0\" Width=\"16\" Height=\"16\" Source=\"Images/error_16x16.png\" Margin=\"4,0,4,0\" ToolTip=\"{Binding Path=RowData.Row." +
                          property + "_Error}\" Visibility=\"{Binding Path=RowData.Row." + property +
                          "_Error, Converter={StaticResource stringErrorToVisibility}}\"/>\r\n" +
                          "<dxe:TextEdit Grid.Column=\"1\" x:Name=\"PART_Editor\" EditValue=\"{Binding Path=RowData.Row." + property + "}\"/>\r\n" +
                          "</Grid>\r\n" +
                          "</DataTemplate>";

            var context = new ParserContext();
            context.XamlTypeMapper = new XamlTypeMapper(new string[0]);
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            // The "dxe" prefix replaces "common" here. Because "common" is not registered in this
            // context, this template cannot refer to DALRETRO.CommonControls types.
            context.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
            context.XmlnsDictionary.Add("converters", "clr-namespace:DALRETRO.Converters;assembly=DALRETRO");

            return (DataTemplate) XamlReader.Parse(content, context);
        }

        #endregion
    }
}
