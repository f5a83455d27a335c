/*
 * Converts an order spreadsheet whose header has the labels "Продавец:", "Покупатель:", "Заказ:"
 * and "дата:" into a 14-column item table bound to goods parameters. Match runs first, then
 * IsAllPreRquestsComplete, which checks for three user fields (position, order number, order date)
 * and may create them and ask for a restart. Convert then copies the item rows that follow the
 * header and adds the header values to each row. It also spreads the invoice total over the rows
 * in proportion to their sums. isAllUserFieldsExists, set by the field check, decides whether the
 * user-field columns are bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using DALRETRO.AppServices;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.DataConverter;
using DALRETRO.Infrastructure.Import.Validators;

namespace DALRETRO.Import.DataConverter
{
    internal class SiemensFileConverter : IDataConverter
    {
        /// <summary>
        /// A field counts as present only with the matching type: Int for the position, String for
        /// the order number, DateTime for the order date.
        /// </summary>
        private const string PositionField = "UsrPosition";
        private const string OrderNumberField = "UsrOrderNumber";
        private const string OrderDateField = "UsrOrderDate";

        private bool isAllUserFieldsExists;
        private bool isConvertCompete;
        private readonly Window owner;
        /// <summary>
        /// Static, and separate from the same-named flag in the other converter class, so creating
        /// these fields blocks only later checks made through this class.
        /// </summary>
        private static bool needRestart;

        public SiemensFileConverter(Window owner)
        {
            this.owner = owner;
        }
        /// <summary>
        /// Shows the modal fields window over the owner. It returns true only for an affirmative
        /// close, so closing the window counts as a refusal.
        /// </summary>
        private bool DialogShow(string pretext, string posttext, string title, List<string> items, MessageBoxButton messageBoxButton)
        {
            return new RequestCreateFieldsWindow
            {
                Owner = owner,
                Title = title,
                vSandvik =
                {
                    ListData = items, PreText = pretext, PostText = posttext
                },
                MessageBoxButton = messageBoxButton
            }.ShowDialog() == true;
        }
        /// <summary>
        /// True when all three fields match, or when the user declines auto-creation and has seen
        /// the manual-creation notice; isAllUserFieldsExists stays false in that second case. False
        /// only after the missing fields have been created, with the restart text in messages.
        /// </summary>
        public bool IsAllPreRquestsComplete(out string messages)
        {
            if (needRestart)
            {
                messages = "Внимание! Требуется перезапуск программы!";
                return true;
            }
            bool exists1 = false;
            bool exists2 = false;
            bool exists3 = false;

            // Name and type must match together; a field with the same name but another type is
            // treated as missing.
            foreach (var userField in Context.SessionManager.UserFieldConfigurationManager.Settings)
            {
                if (userField.FieldName == PositionField && userField.FieldType == UserColumnType.Int)
                {
                    exists1 = true;
                }
                if (userField.FieldName == OrderNumberField && userField.FieldType == UserColumnType.String)
                {
                    exists2 = true;
                }
                if (userField.FieldName == OrderDateField && userField.FieldType == UserColumnType.DateTime)
                {
                    exists3 = true;
                }
            }
            if (exists1 && exists2 && exists3)
            {
                isAllUserFieldsExists = true;
                messages = "";
                return true;
            }

            var itemList = new List<string>();
            if (!exists1)
            {
                itemList.Add(PositionField + "|Позиция|целое число");
            }
            if (!exists2)
            {
                itemList.Add(OrderNumberField + "|№ заказа|текстовое");
            }
            if (!exists3)
            {
                itemList.Add(OrderDateField + "|Дата заказа|дата");
            }

            // Only the fields that were not found are created, each one saved separately.
            if (DialogShow("Необходимо создать пользовательские поля!!", "Создать поля автоматически (потребуется перезапуск программы)? ", "Внимание", itemList, MessageBoxButton.OKCancel))
            {
                if (!exists1)
                {
                    UserFieldSettings usrField1 = Context.CreateUserField();
                    usrField1.FieldName = PositionField;
                    usrField1.Caption = "Позиция";
                    usrField1.FieldType = UserColumnType.Int;
                    Context.SaveUserField(usrField1);
                }
                if (!exists2)
                {
                    UserFieldSettings usrField2 = Context.CreateUserField();
                    usrField2.FieldName = OrderNumberField;
                    usrField2.Caption = "№ заказа";
                    usrField2.FieldType = UserColumnType.String;
                    Context.SaveUserField(usrField2);
                }
                if (!exists3)
                {
                    UserFieldSettings usrField3 = Context.CreateUserField();
                    usrField3.FieldName = OrderDateField;
                    usrField3.Caption = "Дата заказа";
                    usrField3.FieldType = UserColumnType.DateTime;
                    Context.SaveUserField(usrField3);
                }

                messages = "Внимание! Требуется перезапуск программы!";
                needRestart = true;
            }
            else
            {
                DialogShow("Необходимо ВРУЧНУЮ создать пользовательские поля!!", "см. Инструкцию пользователя", "Внимание", itemList, MessageBoxButton.OK);
                messages = "";
                return true;
            }
            return false;
        }
        /// <summary>
        /// The header values come from fixed cells: column 1 of rows 5 and 6, column 4 of rows 5
        /// and 6, and the invoice total from column 6 of row 9. Source columns 0–5 of each item row
        /// go to target columns 0–5 and source 6–8 to target 7–9. Target column 6 holds the
        /// computed share of the invoice cost, and columns 10–13 repeat the four header values in
        /// every row.
        /// </summary>
        public ExDataTable Convert(ExDataTable dataTable)
        {
            ExDataTable spesDataTable = new ExDataTable(dataTable.CatalogsDate);

            for (int i = 0; i < 14; i++)
                spesDataTable.AddColumn();

            string orderNumber = dataTable.GetData(1, 5).StrValue;
            string orderDate = dataTable.GetData(1, 6).StrValue;
            string deliveryDate = dataTable.GetData(4, 5).StrValue;
            string manager = dataTable.GetData(4, 6).StrValue;

            // The total cell is validated in place. If validation fails or the value is empty, the
            // total stays zero, and the distribution below is skipped.
            decimal invoiceSum = decimal.Zero;
            var requestSumCell = dataTable.GetData(6, 9);
            DecimalValidator.Validate(requestSumCell);
            if (requestSumCell.ErrortType == ErrortType.None && requestSumCell.ValidValue != null)
                invoiceSum = (decimal)requestSumCell.ValidValue;

            // validRowSums turns false as soon as one row's column 5 fails validation. sumTotal
            // adds up the valid row sums, and an empty value adds nothing.
            bool validRowSums = true;
            decimal sumTotal = decimal.Zero;

            spesDataTable.Rows.Clear();

            // Item rows start at row 11; Match requires at least 12 rows, so the loop body is
            // reached.
            for (int i = 11; i < dataTable.Rows.Count; i++)
            {
                // Copying stops at the "ИТОГО:" row, so the totals row itself is never
                // copied. With no "ИТОГО:" all rows from 11 to the end are taken.
                if (string.Compare(dataTable.GetData(0, i).StrValue, "ИТОГО:", true) == 0)
                    break;

                var dataRow = spesDataTable.AddRow();

                var row0 = dataTable.GetData(0, i);
                ((CellDataType)dataRow[0]).StrValue = row0.StrValue;
                var row1 = dataTable.GetData(1, i);
                ((CellDataType)dataRow[1]).StrValue = row1.StrValue;
                var row2 = dataTable.GetData(2, i);
                ((CellDataType)dataRow[2]).StrValue = row2.StrValue;
                var row3 = dataTable.GetData(3, i);
                ((CellDataType)dataRow[3]).StrValue = row3.StrValue;

                var row4 = dataTable.GetData(4, i);
                ((CellDataType)dataRow[4]).StrValue = row4.StrValue;

                var row5 = dataTable.GetData(5, i);
                ((CellDataType)dataRow[5]).StrValue = row5.StrValue;

                // The copied cell in the new table is the one validated, and the share calculation
                // below reads column 5 of the new table.
                var sumInvoicePositionCell = (CellDataType)dataRow[5];
                DecimalValidator.Validate(sumInvoicePositionCell);

                if (sumInvoicePositionCell.ErrortType == ErrortType.None)
                {
                    if (sumInvoicePositionCell.ValidValue != null)
                        sumTotal += (decimal)sumInvoicePositionCell.ValidValue;
                }
                else
                {
                    validRowSums = false;
                }
                ((CellDataType)dataRow[6]).StrValue = "";

                var row7 = dataTable.GetData(6, i);
                ((CellDataType)dataRow[7]).StrValue = row7.StrValue;
                var row8 = dataTable.GetData(7, i);
                ((CellDataType)dataRow[8]).StrValue = row8.StrValue;
                var row9 = dataTable.GetData(8, i);
                ((CellDataType)dataRow[9]).StrValue = row9.StrValue;

                ((CellDataType)dataRow[10]).StrValue = orderNumber;
                ((CellDataType)dataRow[11]).StrValue = orderDate;
                ((CellDataType)dataRow[12]).StrValue = deliveryDate;
                ((CellDataType)dataRow[13]).StrValue = manager;
            }

            // Shares are computed only when every row sum was valid and both totals are non-zero;
            // otherwise column 6 stays empty in every row. Each share is rowSum ÷ (sumTotal/100) ×
            // (invoiceSum/100), which equals rowSum × invoiceSum ÷ sumTotal. Example: invoice
            // total 1000 and row sums 200 and 600, so sumTotal is 800, count is 8 and sum is 10;
            // the shares are 25×10 = 250 and 75×10 = 750.
            if (validRowSums && invoiceSum != decimal.Zero && sumTotal != decimal.Zero)
            {
                decimal rateInvoiceValue = decimal.Zero;
                decimal count = sumTotal/100.0m;
                decimal sum = invoiceSum/100.0m;

                // maxIndex marks the first row with the largest positive share. Because the test
                // is strict, a later equal share does not replace it, and if no share is above
                // zero it stays -1.
                decimal maxVal = decimal.Zero;
                int maxIndex = -1;

                for (int i = 0; i < spesDataTable.Rows.Count; i++)
                {
                    decimal rowSum = decimal.Zero;

                    var value = spesDataTable.GetData(5, i).ValidValue;
                    if (value != null)
                        rowSum = (decimal)value;

                    var sqlValue = (rowSum / count) * sum;
                    // Each share is passed through RoundNormalize with 6 before it is added, so
                    // the sum of the shares can drift slightly from the invoice total.
                    var rate = DecimalExtensions.RoundNormalize(sqlValue, 6);
                    rateInvoiceValue = rateInvoiceValue + rate;

                    if (rate > maxVal)
                    {
                        maxVal = rate;
                        maxIndex = i;
                    }

                    spesDataTable.GetData(6, i).StrValue = rate.ToString();
                }

                // The remainder, invoiceSum minus the sum of the shares, is added to the largest
                // share so that column 6 adds up to the invoice total. When the shares already add
                // up exactly, the difference is zero and that value is only re-rounded.
                if (maxIndex != -1 && rateInvoiceValue != decimal.Zero)
                {
                    decimal difference = invoiceSum - rateInvoiceValue;
                    spesDataTable.GetData(6, maxIndex).StrValue = DecimalExtensions.RoundNormalize(maxVal+ difference, 6).ToString();
                }
            }

            // Column 0, the position, is bound to the Int user field only when all three user
            // fields were found; otherwise it stays unbound.
            if (isAllUserFieldsExists)
            {
                ((ExDataColumn)spesDataTable.Columns[0]).ParameterInfo = ParameterInfo.Create(ParameterType.GoodsUserField);
                ((ExDataColumn)spesDataTable.Columns[0]).ParameterInfo.UserFieldType = UserColumnType.Int;
                ((ExDataColumn)spesDataTable.Columns[0]).ParameterInfo.UserFieldName = PositionField;
            }
            // Column 5 (the row sums that column 6 spreads the invoice total by), column 8 and the
            // header cells in columns 10 and 11 have no goods field and stay unmapped.
            ((ExDataColumn)spesDataTable.Columns[1]).ParameterInfo = ParameterInfo.Create(ParameterType.Manufacturer);
            ((ExDataColumn)spesDataTable.Columns[2]).ParameterInfo = ParameterInfo.Create(ParameterType.Article);
            ((ExDataColumn)spesDataTable.Columns[3]).ParameterInfo = ParameterInfo.Create(ParameterType.Name);
            ((ExDataColumn)spesDataTable.Columns[4]).ParameterInfo = ParameterInfo.Create(ParameterType.QtyTransp);
            ((ExDataColumn)spesDataTable.Columns[6]).ParameterInfo = ParameterInfo.Create(ParameterType.InvoiceCost);
            ((ExDataColumn)spesDataTable.Columns[7]).ParameterInfo = ParameterInfo.Create(ParameterType.Netto);
            ((ExDataColumn)spesDataTable.Columns[9]).ParameterInfo = ParameterInfo.Create(ParameterType.QtyTranspUnit);
            // Columns 12 and 13 are bound under the same condition as column 0, so all three
            // user-field bindings appear together or not at all.
            if (isAllUserFieldsExists)
            {
                ((ExDataColumn)spesDataTable.Columns[12]).ParameterInfo = ParameterInfo.Create(ParameterType.GoodsUserField);
                ((ExDataColumn)spesDataTable.Columns[12]).ParameterInfo.UserFieldType = UserColumnType.String;
                ((ExDataColumn)spesDataTable.Columns[12]).ParameterInfo.UserFieldName = OrderNumberField;
            }
            if (isAllUserFieldsExists)
            {
                ((ExDataColumn)spesDataTable.Columns[13]).ParameterInfo = ParameterInfo.Create(ParameterType.GoodsUserField);
                ((ExDataColumn)spesDataTable.Columns[13]).ParameterInfo.UserFieldType = UserColumnType.DateTime;
                ((ExDataColumn)spesDataTable.Columns[13]).ParameterInfo.UserFieldName = OrderDateField;
            }

            // Set only after every row has been copied and every column bound.
            isConvertCompete = true;
            return spesDataTable;
        }

        /// <summary>
        /// Requires at least 12 rows and 9 columns, and four labels compared case-insensitively at
        /// fixed cells: "Продавец:" at column 0 and "Покупатель:" at column 6 of row 0, and
        /// "Заказ:" and "дата:" at column 3 of rows 5 and 6.
        /// </summary>
        public bool Match(ExDataTable dataTable)
        {
            if (dataTable.Rows.Count < 12 || dataTable.Columns.Count < 9)
                return false;

            return string.Compare(dataTable.GetData(0, 0).StrValue, "Продавец:", true) == 0
                   && string.Compare(dataTable.GetData(6, 0).StrValue, "Покупатель:", true) == 0
                   && string.Compare(dataTable.GetData(3, 5).StrValue, "Заказ:", true) == 0
                   && string.Compare(dataTable.GetData(3, 6).StrValue, "дата:", true) == 0;
        }

        /// <summary>
        /// True only after Convert has run on this instance, because the flag is never cleared.
        /// </summary>
        public bool IsConvertComplete(out string message)
        {
            message = isConvertCompete ? "Применена схема полей 'Siemens'" : "Ошибка при примененении схемы полей";
            return isConvertCompete;
        }
    }
}
