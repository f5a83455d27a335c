/*
 * Lists user-defined fields from Context in a DevExpress grid and lets the user add, delete and
 * rename them through modal dialogs owned by OwnerWindow. Each action writes through Context and
 * then calls RefreshDataGrid, which reloads the list and rebinds the grid. After an add or rename,
 * focus goes back to the affected row by matching FieldName in the reloaded list. An unbound grid
 * column shows a readable type label for each row, built from its FieldTypeMap and
 * MaxDecimalCount.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO
{
    public partial class VConfigurationUserFields {
        /// <summary>
        ///     Окно редактирования. Необходимо для проведения настроек исходя из окна редактирования.
        /// </summary>
        public Window OwnerWindow;

        /// <summary>
        ///     Список возможных полей.
        /// </summary>
        private readonly FieldTypeList fieldTypeList;

        /// <summary>
        /// The rows last loaded from Context and bound to the grid; the add and rename handlers
        /// search it to restore focus after saving.
        /// </summary>
        private List<UserFieldSettings> list;

        public VConfigurationUserFields() {
            InitializeComponent();
            // In the designer no data is loaded, so fieldTypeList stays null and the grid is left
            // empty.
            if (!DesignerProperties.GetIsInDesignMode(this)) {
                // Создазнием список возможных полей.
                fieldTypeList = new FieldTypeList();
                RefreshDataGrid();
            }
        }

        /// <summary>
        ///     Обновить данные в grid.
        /// </summary>
        private void RefreshDataGrid() {
            // Each call replaces both list and the grid source, so callers look rows up again in
            // the new list rather than reusing earlier references.
            list = Context.GetUserFields();
            grid.ItemsSource = list;
        }

        private void bAdd_Click(object sender, RoutedEventArgs e) {
            // The field type list is handed to the dialog so it can offer the possible types.
            var window = new EditUserFieldWindow(fieldTypeList) { Owner = OwnerWindow };
            // Создание запись.
            UserFieldSettings data = Context.CreateUserField();
            window.eFieldName.Text = data.FieldName;
            window.eCaption.Text = data.Caption;
            // Отображеием диалога добавления нового поля 
            if (window.ShowDialog() == true) {
                // После добавления нажатия на кнопку "OK" запись пользовательского поля становить пользовательским.
                data.FieldName = window.eFieldName.Text;
                data.Caption = window.eCaption.Text;
                // The numeric ID of the chosen FieldTypeInfo becomes the stored type map.
                data.FieldTypeMap = ((FieldTypeInfo)window.eFieldType.SelectedItem).ID;
                // Если формат числа 3 но кол-во знаков после запятой 0 => изменить тип на целочисленный (4)
                data.MaxDecimalCount = window.MaxDecimalCount;
                if (data.FieldTypeMap == 3 && data.MaxDecimalCount == 0) {
                    data.FieldTypeMap = 4;
                }
                // Saving comes before the refresh so that the reloaded list already contains the
                // new field and the focus lookup can find it.
                Context.SaveUserField(data);
                // После добавления обновили данные.
                RefreshDataGrid();

                // Установили фокус.
                view.FocusedRow = list.FirstOrDefault(a => a.FieldName == data.FieldName);
            }
        }

        private void bDelete_Click(object sender, RoutedEventArgs e) {
            // Подтвердили удаление записи.
            if (DXMessageBox.Show(OwnerWindow, "Вы действительно хотите удалить выбранное пользовательское поле?", "Внимание!",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                // Необходимо удалить данные о полях справочника. 
                Context.RemoveUserField((UserFieldSettings)view.FocusedRow);
                // Обновить данные.
                RefreshDataGrid();
            }
        }

        private void bRename_Click(object sender, RoutedEventArgs e) {
            var data = (UserFieldSettings)view.FocusedRow;
            // With no focused row the rename does nothing.
            if (data == null) {
                return;
            }
            var window = new UserFieldRenameWindow { Owner = OwnerWindow };
            window.eCaption.Text = data.Caption;
            // Открываем окно переименования.
            if (window.ShowDialog() == true) {
                data.Caption = window.eCaption.Text;
                // После добавления нажатия на кнопку "OK" запись пользовательского поля становить пользовательским.
                data.State = PersistentState.Modified;
                Context.SaveUserField(data);
                // После добавления обновили данные.
                RefreshDataGrid();
                // Установили фокус.
                view.FocusedRow = list.FirstOrDefault(a => a.FieldName == data.FieldName);
            }
        }

        //*---------------------------------------------*
        //*                 Grid.                       *
        //*---------------------------------------------*
        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e) {
            // Values are supplied only when the grid reads the column; writes to it are ignored.
            if (e.IsGetData) {
                var typeMapObj = e.GetListSourceFieldValue("FieldTypeMap");
                var maxDecimalCountObj = e.GetListSourceFieldValue("MaxDecimalCount");

                // Both values are read from the underlying row; if either is not a boxed int,
                // e.Value is left untouched.
                if (typeMapObj is int && maxDecimalCountObj is int)
                {
                    var typeMap = (UserColumnType)(int)typeMapObj;
                    var maxDecimalCount = (int)maxDecimalCountObj;
                    // Type values without a case leave e.Value untouched.
                    switch (typeMap)
                    {
                        case UserColumnType.DateTime:
                            e.Value = "Дата";
                            break;

                        case UserColumnType.Double:
                        case UserColumnType.Int:
                            string dopInfo;
                            // Example: MaxDecimalCount 0 gives "Число (целое)", 8 gives "Число
                            // (авто)", and 2 gives "Число (2)"; the invariant culture keeps the
                            // digits free of local formatting.
                            if (maxDecimalCount == 0)
                                dopInfo = "целое";
                            else if (maxDecimalCount == 8)
                                dopInfo = "авто";
                            else
                                dopInfo = maxDecimalCount.ToString(CultureInfo.InvariantCulture);
                            e.Value = $"Число ({dopInfo})";
                            break;

                        case UserColumnType.String:
                            e.Value = "Текст";
                            break;

                        case UserColumnType.Bool:
                            e.Value = "Логический (Да/Нет)";
                            break;
                    }
                }
            }
        }
    }
}
