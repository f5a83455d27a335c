/*
 * Converts a spreadsheet that carries a "SANDVIK" mark into a fixed 13-column item table whose
 * columns are bound to goods parameters. Match recognises the layout. IsAllPreRquestsComplete
 * checks for two user fields, for the invoice number and the invoice date, and can create them
 * through a dialog. Convert copies the item rows of every block between a "№" row and a "Брутто:"
 * row, and IsConvertComplete reports the result. The field check sets isAllUserFieldsExists, which
 * Convert reads, so the check has to run first for the invoice columns to be bound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.DataConverter;
using DALRETRO.Infrastructure.Import.Validators;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.AppServices;

namespace DALRETRO.Import.DataConverter
{
    internal class SanvicFileConverter : IDataConverter
    {
        /// <summary>
        /// These names are searched for in the user field settings and given to newly created
        /// fields. Convert binds the same names to columns 10 and 11.
        /// </summary>
        private const string InvoiceNumberString = "InvoiceNumberString";
        private const string InvoiceDate = "InvoiceDate";

        /// <summary>
        /// Set only when both user fields exist with the expected types, and Convert binds columns
        /// 10 and 11 only while it is true. Nothing resets it, so it stays true for the life of the
        /// instance.
        /// </summary>
        private bool isAllUserFieldsExists;
        /// <summary>
        /// Set at the end of Convert and never cleared; IsConvertComplete reports from it.
        /// </summary>
        private bool isConvertCompete;
        private readonly Window owner;
        /// <summary>
        /// Static, so it is shared by every instance of this class. Once fields are created in this
        /// process, each later check on any instance reports that a restart is needed and does not
        /// read the settings again.
        /// </summary>
        private static bool needRestart;

        public SanvicFileConverter(Window owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Shows the modal fields window over the owner, with each item becoming a table row. It
        /// returns true only when ShowDialog returns true, so closing the window counts as a
        /// refusal.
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
        /// Returns false only right after creating fields, with the restart text in messages. If
        /// both fields are present it returns true with an empty message. If the user refuses
        /// auto-creation, an OK dialog asks for manual creation and the method returns true, but
        /// isAllUserFieldsExists stays false.
        /// </summary>
        public bool IsAllPreRquestsComplete(out string messages)
        {
            // After an earlier creation the new fields are not looked up; the method returns true
            // with the restart text.
            if (needRestart)
            {
                messages = "Внимание! Требуется перезапуск программы!";
                return true;
            }
            bool exists1 = false;
            bool exists2 = false;

            // A field counts only when both its name and its type match. A field with the right
            // name but another type is treated as missing and is offered for creation again.
            foreach (var userField in Context.SessionManager.UserFieldConfigurationManager.Settings)
            {
                if (userField.FieldName == InvoiceNumberString && userField.FieldType == UserColumnType.String)
                {
                    exists1 = true;
                }
                if (userField.FieldName == InvoiceDate && userField.FieldType == UserColumnType.DateTime)
                {
                    exists2 = true;
                }
            }
            if (exists1 && exists2)
            {
                isAllUserFieldsExists = true;
                messages = "";
                return true;
            }

            // Only the missing fields are listed, in the "name|caption|type" form that the dialog
            // splits into cells.
            var itemList = new List<string>();
            if(!exists1)
            {
                itemList.Add(InvoiceNumberString+"|№ Счета от Поставщика|строка");
            }
            if(!exists2)
            {
                itemList.Add(InvoiceDate+"|Дата инвойса|дата");
            }

            if (DialogShow("Необходимо создать пользовательские поля!!", "Создать поля автоматически (потребуется перезапуск программы)? ", "Внимание", itemList, MessageBoxButton.OKCancel))
            {
                // Each missing field is created and saved separately; fields already present are
                // left untouched.
                if (!exists1)
                {
                    UserFieldSettings userField1 = Context.CreateUserField();
                    userField1.FieldName = InvoiceNumberString;
                    userField1.Caption = "№ Счета от Поставщика";
                    userField1.FieldType = UserColumnType.String;
                    Context.SaveUserField(userField1);
                }
                if (!exists2)
                {
                    UserFieldSettings userField2 = Context.CreateUserField();
                    userField2.FieldName = InvoiceDate;
                    userField2.Caption = "Дата инвойса";
                    userField2.FieldType = UserColumnType.DateTime;
                    Context.SaveUserField(userField2);
                }

                messages = "Внимание! Требуется перезапуск программы!";
                needRestart = true;
            } 
            else
            {
                DialogShow("Необходимо ВРУЧНУЮ создать пользовательские поля!!", "см. Инструкцию пользователя", "Внимание", itemList,MessageBoxButton.OK);
                messages = "";
                return true;
            }

            // Reached only after the missing fields have been created and saved.
            return false;
        }

        /// <summary>
        /// Builds a new 13-column table with one row for each item row found in dataTable, then
        /// binds the columns to parameters. Source columns 1, 2, 3, 6, 8, 9, 10, 11 and 12 go to
        /// target columns 0, 1, 2, 3, 5, 6, 7, 8 and 9. Target column 4 always holds "ШТУКА",
        /// columns 10 and 11 hold the current invoice number and date, and column 12 holds the
        /// package count.
        /// </summary>
        public ExDataTable Convert(ExDataTable dataTable)
        {
            ExDataTable spesDataTable = new ExDataTable(dataTable.CatalogsDate);

            for (int i = 0; i < 13; i++)
                spesDataTable.AddColumn();

            // header stays true from a "№" row until the next "Брутто:" row, and currentRows is
            // the last row added. invoiceDate keeps the previous block's value when a block has no
            // date label.
            bool header = false;
            DataRow currentRows = null;
            string invoiceDate = "";
            string invoiceNum = "";

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                string cell = dataTable.GetData(0, i).StrValue;
                // A "№" row starts a block. The invoice number comes from column 0, 23 rows above.
                // The date comes from column 8, 22 rows above, and only when column 7 there holds
                // "дата " with its trailing space. For a "№" at row 30, the number is read from
                // row 7 and the date from row 8.
                if (cell == "№")
                {
                    header = true;
                    invoiceNum = dataTable.GetData(0, i - 23).StrValue;
                    if(dataTable.GetData(7, i - 22).StrValue == "дата ")
                        invoiceDate = dataTable.GetData(8, i - 22).StrValue;
                    continue;
                }
                // "Брутто:" ends a block only while inside one; outside a block it is skipped like
                // any other row.
                if (cell == "Брутто:" && header)
                {
                    header = false;
                    // The package count is read three rows below "Брутто:". It goes only into the
                    // last item row added, so the block's earlier rows keep an empty column 12.
                    if (dataTable.GetData(0, i + 3).StrValue == "Количество мест:")
                    {
                        string count = dataTable.GetData(2, i + 3).StrValue;
                        if (currentRows != null)
                        {
                            ((CellDataType)currentRows[12]).StrValue = count;
                        }
                    }
                    continue;
                }
                // Every row inside a block becomes an item with no check of its contents, so blank
                // rows between "№" and "Брутто:" are copied too.
                if (header)
                {
                    currentRows = spesDataTable.AddRow();

                    var row0 = dataTable.GetData(1, i);
                    ((CellDataType)currentRows[0]).StrValue = row0.StrValue;

                    var row1 = dataTable.GetData(2, i);
                    ((CellDataType)currentRows[1]).StrValue = row1.StrValue;

                    var row2 = dataTable.GetData(3, i);
                    ((CellDataType)currentRows[2]).StrValue = row2.StrValue;

                    var row3 = dataTable.GetData(6, i);
                    ((CellDataType)currentRows[3]).StrValue = row3.StrValue;

                    ((CellDataType)currentRows[4]).StrValue = "ШТУКА";

                    var row5 = dataTable.GetData(8, i);
                    ((CellDataType)currentRows[5]).StrValue = row5.StrValue;

                    var row6 = dataTable.GetData(9, i);
                    ((CellDataType)currentRows[6]).StrValue = row6.StrValue;

                    var row7 = dataTable.GetData(10, i);
                    ((CellDataType)currentRows[7]).StrValue = row7.StrValue;

                    var row8 = dataTable.GetData(11, i);
                    ((CellDataType)currentRows[8]).StrValue = row8.StrValue;

                    var row9 = dataTable.GetData(12, i);
                    ((CellDataType)currentRows[9]).StrValue = row9.StrValue;

                    ((CellDataType)currentRows[10]).StrValue = invoiceNum;
                    ((CellDataType)currentRows[11]).StrValue = invoiceDate;
                }
            }

            ((ExDataColumn)spesDataTable.Columns[0]).ParameterInfo = ParameterInfo.Create(ParameterType.OriginCountry);
            ((ExDataColumn)spesDataTable.Columns[1]).ParameterInfo = ParameterInfo.Create(ParameterType.Manufacturer);
            ((ExDataColumn)spesDataTable.Columns[2]).ParameterInfo = ParameterInfo.Create(ParameterType.Article);
            ((ExDataColumn)spesDataTable.Columns[3]).ParameterInfo = ParameterInfo.Create(ParameterType.Netto);
            ((ExDataColumn)spesDataTable.Columns[4]).ParameterInfo = ParameterInfo.Create(ParameterType.QtyTranspUnit);
            // Column 5, the file's own unit, stays unmapped: column 4 gives the unit.
            ((ExDataColumn)spesDataTable.Columns[6]).ParameterInfo = ParameterInfo.Create(ParameterType.InvoiceCostCurrency);
            ((ExDataColumn)spesDataTable.Columns[7]).ParameterInfo = ParameterInfo.Create(ParameterType.QtyTransp);
            // Without both custom fields, columns 10 and 11 get no ParameterInfo, so the invoice
            // number and date are still copied into the rows but are not mapped to any item field.
            if (isAllUserFieldsExists)
            {
                ((ExDataColumn)spesDataTable.Columns[10]).ParameterInfo = ParameterInfo.Create(ParameterType.GoodsUserField);
                ((ExDataColumn)spesDataTable.Columns[10]).ParameterInfo.UserFieldType = UserColumnType.String;
                ((ExDataColumn)spesDataTable.Columns[10]).ParameterInfo.UserFieldName = InvoiceNumberString;
            }
            ((ExDataColumn)spesDataTable.Columns[9]).ParameterInfo = ParameterInfo.Create(ParameterType.InvoiceCost);

            ((ExDataColumn)spesDataTable.Columns[8]).ParameterInfo = ParameterInfo.Create(ParameterType.TnvedCode);

            // The date column is bound under the same condition as column 10, so the two invoice
            // columns are either both bound or both left unbound.
            if (isAllUserFieldsExists)
            {
                ((ExDataColumn)spesDataTable.Columns[11]).ParameterInfo = ParameterInfo.Create(ParameterType.GoodsUserField);
                ((ExDataColumn)spesDataTable.Columns[11]).ParameterInfo.UserFieldType = UserColumnType.DateTime;
                ((ExDataColumn)spesDataTable.Columns[11]).ParameterInfo.UserFieldName = InvoiceDate;
            }

            ((ExDataColumn)spesDataTable.Columns[12]).ParameterInfo = ParameterInfo.Create(ParameterType.PackCount);

            // Set only after every column has been filled and bound.
            isConvertCompete = true;
            return spesDataTable;
        }

        /// <summary>
        /// Recognises the layout by an exact, case-sensitive "SANDVIK" in column 0 of one of the
        /// first 10 rows. Tables with fewer than 11 rows are rejected before the scan.
        /// </summary>
        public bool Match(ExDataTable dataTable)
        {
            if (dataTable.Rows.Count < 11)
                return false;

            for (int i=0; i < 10; i++)
            {
                if (((CellDataType)dataTable.Rows[i][0]).StrValue == "SANDVIK")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports success only after Convert has run on this instance; the message names the
        /// applied scheme.
        /// </summary>
        public bool IsConvertComplete(out string message)
        {
            message = isConvertCompete ? "Применена схема полей 'Sandvik'" : "Ошибка при примененении схемы полей";
            return isConvertCompete;
        }
    }
}
