using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    public partial class VProductsEditor : UserControl
    {
#if false // repeat: expressionDocument and isReadOnly stand in VProductsEditor.xaml.cs
        IExpressionDocument expressionDocument;
        bool isReadOnly;
#endif


        /// <summary>
        /// Rebuilds the filter drop-down so it lists every distinct value of the column as if this
        /// column were unfiltered, while other columns' filters still narrow the rows.
        /// </summary>
        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            if (e.Column.FieldName == "IsExistsInNomenclature")
                return;

            //здесь сохраняем выбранные значения, потому что  ClearColumnFilter сбрасывает ComboBoxEdit.SelectedItems (BugFix 4186)
            ObservableCollection<object> saveSelectedItems = new ObservableCollection<object>();
            foreach (object o in (ObservableCollection<object>)e.ComboBoxEdit.SelectedItems)
                saveSelectedItems.Add(o);

            // The whole filter string is saved because clearing this column's filter changes it;
            // restoring it afterwards puts this column's own condition back once the distinct
            // values are read.
            string sqlString = grid.FilterString;
            grid.ClearColumnFilter(e.Column);
            // Values are read between the clear and the restore, so they are not limited by this
            // column's current filter.
            object[] distinctItems = grid.DataController.GetUniqueColumnValues(e.Column.FieldName, -1, false, false, null);
            grid.FilterString = sqlString;

            if (distinctItems == null)
                return;

            List<CustomComboBoxItem> listItems = new List<CustomComboBoxItem>();
            // The "empty" choice always comes first and edits to an empty string, so blank cells
            // can be picked even though blank values are dropped from the list below.
            listItems.Add(new DevExpress.Xpf.Grid.CustomComboBoxItem() { DisplayValue = "<Пусто>", EditValue = ""});

            foreach (object o in distinctItems)
            {
                DevExpress.Xpf.Grid.CustomComboBoxItem displayValue = new DevExpress.Xpf.Grid.CustomComboBoxItem();
                // Booleans are shown as yes/no text, but the edit value stays the boxed bool so
                // the filter compares against the real value.
                if (o is bool)
                    displayValue.DisplayValue = (bool)o == true ? "Да" : "Нет";
                else
                    displayValue.DisplayValue = o.ToString();

                displayValue.EditValue = o;

                // Values whose text is empty are skipped to avoid a second blank entry next to the
                // "empty" choice.
                if ((string)displayValue.DisplayValue != "")
                    listItems.Add(displayValue);
            }
            e.ComboBoxEdit.ItemsSource = listItems;
            e.ComboBoxEdit.SelectedItems.Clear();
            foreach (object o in saveSelectedItems)
                e.ComboBoxEdit.SelectedItems.Add(o);
            // Marking the event handled makes the grid use this list instead of building its own.
            e.Handled = true;
        }

        private void CreateUserFields()
        {
            var userFields = Context.GetUserFields();
            foreach (UserFieldSettings userField in userFields)
            {

                var column = new GridColumn();
                column.Name = "clm" + userField.FieldName;
                // The field path goes through UserFieldsObject, so each user field binds as a
                // nested property of the row.
                column.FieldName = "UserFieldsObject." + userField.FieldName;

                column.Header = new ProductEditorHeaderData()
                {
                    Title = userField.Caption
                };

                // The tag records the user field name so RefreshHeaders can match the column
                // against formula parameters later.
                column.Tag = new GridColumnTagObject()
                {
                    ParameterType = ParameterType.UserField,
                    UserField = userField.FieldName
                };

                // A field type not listed here gets no custom template or settings and keeps the
                // grid's default editor.
                switch (userField.FieldType)
                {
                    case UserColumnType.Double:
                        column.CellTemplate = CreateNumericEditTemplate(column.FieldName, userField.MaxDecimalCount);
                        break;
                    case UserColumnType.Int:
                        column.CellTemplate = CreateIntEditTemplate(column.FieldName);
                        break;

                    case UserColumnType.DateTime:
                        column.CellTemplate = CreateDateEditTemplate(column.FieldName);
                        break;

                    case UserColumnType.String:
                        column.CellTemplate = CreateTextEditTemplate(column.FieldName);
                        break;
                    case UserColumnType.Bool:
                        column.EditSettings = new CheckEditSettings();
                        break;
                }
                grid.Columns.Add(column);
            }
        }

        /// <summary>
        /// Columns whose user field is the target of a formula are made read-only and show the
        /// formula icon; the others become editable again. Nothing changes until an expression
        /// document is set.
        /// </summary>
        public void RefreshHeaders()
        {
            if (expressionDocument == null)
                return;

            foreach (GridColumn column in grid.Columns)
            {
                if (column.Tag is GridColumnTagObject)
                {
                    GridColumnTagObject tagObject = (GridColumnTagObject)column.Tag;
                    // Every column tagged with GridColumnTagObject is assumed to carry a
                    // ProductEditorHeaderData header; any other header type makes this cast throw.
                    ProductEditorHeaderData headerData = (ProductEditorHeaderData)column.Header;

                    if (tagObject.ParameterType == ParameterType.UserField)
                    {
                        // Formula parameters name user fields as "UserField_" plus the field name,
                        // e.g. "UserField_Weight" for the field Weight.
                        var parameter = "UserField_" + tagObject.UserField;
                        if (expressionDocument.ExpressionList.Any(a => a.Parameter == parameter))
                        {
                            headerData.VisibleExpressionIcon = Visibility.Visible;
                            column.ReadOnly = true;
                        }
                        else
                        {
                            headerData.VisibleExpressionIcon = Visibility.Collapsed;
                            column.ReadOnly = false;
                        }
                    }
                }
            }
        }

        void CreateSpecificColumns()
        {
            grid.Columns.Add(CreateColumn(ParameterType.DateProduction, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.BestBeforeDate, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.PostponementDate, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.StorageTime, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.Comment, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.StorageCount, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.BC, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.DD, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.PrintCount, "", ""));


            // Runs after all columns are added so the read-only state also reaches the new
            // columns.
            SetReadOnlyColumns(isReadOnly);
        }
    }
}
