namespace DALRETRO.Import
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using AppServices;
    using AppServices.Import;
    using AppServices.Import.Converters;
    using AppServices.Import.Marking;
    using AppServices.Services;
    using Converters;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Ribbon;
    using Domain.Enum;
    using Domain.Models.Catalogs;
    using Domain.Models.Document;
    using Domain.Models.Documents;
    using ExceptionHandling;
    using Expressions;
    using Helpers;
    using Microsoft.Win32;
    using Search;
    using DataColumn = System.Data.DataColumn;
    using DataTable = System.Data.DataTable;
    using DALRETRO.AppServices;
    using DALRETRO.AppServices.Import.Marking;
    using DALRETRO.ExceptionHandling;
    using DALRETRO.Helpers;
    using DALRETRO.Import.Expressions;
    using Infrastructure.Import;

    public partial class ImportWindow : DXRibbonWindow
    {
        private void ApplySchema(DALRETRO.Domain.Models.Settings.SchemaName schema)
        {
            // A schema with a null tag can be applied any number of times; only a repeated
            // non-null tag is refused.
            if (schema.Tag != null && schema.Tag == this.schemaTagApplied)
            {
                DXMessageBox.Show(this, "Схема уже применена!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The tag and name are recorded before the schema is applied, so a failed column count
            // still leaves them set and a second attempt with the same tag is refused.
            this.schemaTagApplied = schema.Tag;
            this.schemaNameAppllied = schema.Name;

            ImportSchema importSchema = new ImportSchema();
            importSchema.ProgressChanged += (s, a) => { this.SetProgress(a.ProgressPercentage, "Применение схемы"); };
            // A null result means the column count in the table does not match the schema; the
            // converter step is then skipped entirely.
            if (importSchema.ApplySchema(schema.Name, this.dataTable) == null)
            {
                DXMessageBox.Show(this, "Количество столбцов не соответствует схеме!", "Внмиание!", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                this.SetProgress(0, "");
                return;
            }

            IConverter conv = ConverterResolver.GetConverter(schema.Tag);
            if (conv != null)
            {
                // Only this tag offers to load marking codes, and they reach the converter only
                // when it is a GlobalinkConverter.
                if (schema.Tag == "globalink2")
                {
                    if (DXMessageBox.Show(this, "Хотите загрузить коды маркировки?", "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "*Текстовый файл|*.txt" };
                        bool? result = openFileDialog.ShowDialog(WindowHelper.GetWindow(this));
                        if (result == true)
                        {
                            if (File.Exists(openFileDialog.FileName))
                            {
                                var parsedCodes = ImportMarkingFileParser.Evaluate(openFileDialog.FileName);
                                // The parser returns null when the file is malformed; the
                                // dictionary is a fresh copy so the converter holds its own
                                // instance.
                                var dict = parsedCodes == null ? null : new Dictionary<string, List<MarkingCode>>(parsedCodes);

                                if (dict != null)
                                {
                                    if (conv is GlobalinkConverter)
                                    {
                                        ((GlobalinkConverter)conv).MarkingCodes = dict;
                                    }
                                }
                                else
                                {
                                    // The message ties a null parse result to lines that do not
                                    // have exactly 7 columns.
                                    DXMessageBox.Show(this, "В некоторых строках файла число столбцов не равно 7\nКоды маркировки не будут загружены",
                                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                        }
                    }
                }

                conv.ProgressChanged += (s, a) => { this.SetProgress(a.ProgressPercentage, "Конвертация"); };

                try
                {
                    conv.Convert(this.dataTable);
                    this.UpdateStatusRowInfo();
                }
                catch (Exception ex)
                {
                    // Clearing the applied tag lets the user retry the same schema after a failed
                    // conversion.
                    schemaTagApplied = null;
                    DALRETRO.Infrastructure.Logger.FileLogger.GetLogger().LogException(ex, Context.GetVersion());
                    DXMessageBox.Show(this, "Назначить столбцы согласно примененной схеме не удалось.\r\nВ файле имеются расхождения со схемой (неверный порядок столбцов, пустые ячейки, где ожидаются данные).", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // Applying a schema can change the start row, so the spin editor is resynced from the
            // table; this also fires its change handler and revalidates rows.
            this.spinEditStartRow.EditValue = this.dataTable.StartRowImport;
            this.SetHeaderColumns();
            this.RefreshSendDataButtons();
            this.SetProgress(0, "");
            DALRETRO.AppServices.Metrics.Inc("dalretro_apply_import_schema");
        }

        private string schemaTagApplied { get; set; }

        private string schemaNameAppllied { get; set; }

        private void bLoadSchema_Click_1(object sender, RoutedEventArgs e)
        {
            string schemaName = this.comboSchemas.Text == null ? string.Empty : this.comboSchemas.Text.Trim();
            DALRETRO.Domain.Models.Settings.SchemaName schema = ImportSchema.FindByName(ImportSchema.SchemaList(), schemaName);
            if (schema != null)
            {
                ApplySchema(schema);
                return;
            }

            DXMessageBox.Show(this, "Схема не найдена!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void bSaveSchema_Click_1(object sender, RoutedEventArgs e)
        {
            // Column widths from the grid are copied into the table first so the saved schema
            // keeps the current layout.
            this.UpdateColumnsWidth();
            // Saving requires at least one column mapped to a parameter other than None; an
            // unmapped table would produce an empty schema.
            var needSave = false;
            foreach (ExDataColumn column in this.dataTable.Columns)
            {
                if (column.ParameterInfo != null && column.ParameterInfo.ParameterType != ParameterType.None)
                {
                    needSave = true;
                    break;
                }
            }

            if (!needSave)
            {
                DXMessageBox.Show(this, "Перед сохранением схемы необходимо назначить столбцы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string schemaName = this.comboSchemas.Text == null ? string.Empty : this.comboSchemas.Text.Trim();
            if (schemaName.Length == 0)
            {
                DXMessageBox.Show(this, "Введите название схемы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // An existing schema with the same trimmed name is overwritten rather than duplicated.
            var schema = ImportSchema.FindByName(ImportSchema.SchemaList(), schemaName) ??
                         new DALRETRO.Domain.Models.Settings.SchemaName { Name = schemaName };
            ImportSchema.SaveSchema(schema, this.dataTable);
            this.LoadSchemes();
            DXMessageBox.Show(this, "Схема сохранена!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void bDeleteSchema_Click_1(object sender, RoutedEventArgs e)
        {
            if (DXMessageBox.Show(this, "Вы дейтсвительно хотите удалить выбранную схему?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                string schemaName = this.comboSchemas.Text == null ? string.Empty : this.comboSchemas.Text.Trim();
                DALRETRO.Domain.Models.Settings.SchemaName schema = ImportSchema.FindByName(ImportSchema.SchemaList(), schemaName);
                if (schema != null)
                {
                    ImportSchema.DeleteSchema(schema);
                }


                this.LoadSchemes();
                // The combo text is cleared even when no schema matched the name.
                this.comboSchemas.Text = "";
            }
        }
        private void bClearParams_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            foreach (ExDataColumn c in this.dataTable.Columns)
            {
                c.ParameterInfo = null;
            }
            // Groups are cleared together with the mappings so no group refers to a column that no
            // longer has a parameter.
            this.dataTable.Groups.Clear();

            this.SetHeaderColumns();
            this.RefreshSendDataButtons();
        }

        private void bFindAndReplace_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            // Only one find-and-replace window exists at a time; the Closed handler resets the
            // field so a new one can be opened.
            if (this.replaceWindow != null)
            {
                this.replaceWindow.Activate();
                return;
            }
            this.grid.View.ShowFocusedRectangle = true;
            this.replaceWindow = new SearchReplaceImportWindow(this.grid);
            this.replaceWindow.Closed += (s, a) =>
            {
                this.grid.View.ShowFocusedRectangle = false;
                this.replaceWindow = null;
            };
            this.replaceWindow.Owner = this;
            this.replaceWindow.Show();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Ctrl+R is intercepted before the base handler, so child controls never receive it.
            if (e.Key == Key.R && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                this.bFindAndReplace_ItemClick_1(null, null);
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        private void comboSchemas_EditValueChanged_1(object sender, EditValueChangedEventArgs e)
        {
            string schemaName = (string)e.NewValue;
            // The placeholder entry is turned into an empty selection so it cannot be loaded,
            // saved or deleted as a real schema.
            if (schemaName == ComboBoxSchemeFiller)
            {
                ((ComboBoxEdit)sender).EditValue = "";
                schemaName = "";
                ((ComboBoxEdit)sender).SelectedIndex = -1;
            }

            var enabled = schemaName != null && schemaName.Trim().Length > 0;
            this.bLoadSchema.IsEnabled = enabled;
            this.bDeleteSchema.IsEnabled = enabled;
            this.bSaveSchema.IsEnabled = enabled;
            this.bSaveSchema_ToFile.IsEnabled = enabled;
        }

        private void spinEditStartRow_EditValueChanged_1(object sender, EditValueChangedEventArgs e)
        {
            Stopwatch st = new Stopwatch();
            st.Start();

            // StartRowImport is 1-based; the row indices below subtract 1, e.g. start row 3 is row
            // index 2.
            this.dataTable.StartRowImport = (int)this.spinEditStartRow.Value;
            int currentRow = Convert.ToInt32(e.NewValue) - 1;
            int prevRow = Convert.ToInt32(e.OldValue) - 1;
            // When either the old or new index is past the last row, the whole table is validated
            // instead of only the range between them.
            if (currentRow >= this.dataTable.Rows.Count || prevRow >= this.dataTable.Rows.Count)
            {
                this.dataTable.Validate();
            }
            else
            {
                this.dataTable.ValidateRange(currentRow, prevRow);
            }


            this.grid.RefreshData();

            st.Stop();
            TimeSpan ts = st.Elapsed;

            string elapsedTime = string.Format("spinEditStartRow_EditValueChanged: {0:00}:{1:00}:{2:00}.{3:00}",
                ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }

        private void spinEditStartRow_KeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.grid.Focus();
            }
        }

        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // When the parent is closing, the window closes without asking, even during an import
            // or document generation.
            if (this.IsParentClosing)
            {
                return;
            }

            switch (this.importWindowState)
            {
                case ImportWindowState.ImportFile:
                    if (DXMessageBox.Show(this, "Выполняется импорт файла. Прервать?", "Внимание!",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        this.DoInterrupt();
                    }
                    else
                    {
                        // Cancelling the close keeps the running operation alive; answering Yes
                        // interrupts it and lets the window close.
                        e.Cancel = true;
                    }
                    break;
                case ImportWindowState.DocumentGeneration:
                    if (DXMessageBox.Show(this, "Выполняется формирование документа. Прервать?", "Внимание!",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        this.DoInterrupt();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    break;
            }
        }

        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
            this.comboSchemas.Focus();
            // The schema list is opened on load and closed again once the application is idle.
            this.comboSchemas.IsPopupOpen = true;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                this.comboSchemas.IsPopupOpen = false;
            }));
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.MergeColumnClick(null);
        }

        private void AddCalcColumn()
        {
            var eb = new ExpressionBuilderWindow(this.dataTable)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            eb.Show();

            // The Closed handler is attached after Show; the window is modeless, so it cannot
            // close before the subscription.
            eb.Closed += (o, e) =>
            {
                if (!eb.ExpressionChanged) return;
                string expression = eb.ExpressionString;
                this.AddExpressionColumn(expression);
            };
        }

        private void AddExpressionColumn(string expr)
        {
            // The grid columns are rebuilt before evaluation so the new column already has a grid
            // column when its values are filled.
            var column = this.dataTable.AddExpressionColumn(expr);
            this.PopulateColumns(this.grid, this.dataTable);
            column.Evaluate();
            this.ScrollToLastColumn();
        }

        private void bAddCalcColumn_ItemClick_1(object sender, ItemClickEventArgs e)
        {
            this.AddCalcColumn();
        }

        private void EditCalcColumn(ExDataColumn datacolumn)
        {
            string oldexpression = datacolumn.ExpressionStr;
            // Expressions starting with this exact prefix, leading spaces included, belong to
            // merged columns and open the merge editor instead of the expression builder.
            if (oldexpression.StartsWith(
                "       CONCAT"))
            {
                this.MergeColumnClick(datacolumn);
                return;
            }

            var eb = new ExpressionBuilderWindow(this.dataTable)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ExpressionString = datacolumn.ExpressionStr
            };
            eb.Show();

            eb.Closed += (o, e) =>
            {
                if (!eb.ExpressionChanged) return;
                string expression = eb.ExpressionString;
                // Comparison ignores case, so an edit that only changes letter case is not
                // re-evaluated.
                if (string.Compare(oldexpression, expression, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    datacolumn.ExpressionStr = expression;
                    datacolumn.Evaluate();
                    grid.RefreshData();
                }
            };
        }

        private void HeaderFXImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TableViewHitInfo hitInfo = this.view.CalcHitInfo((DependencyObject)e.OriginalSource);
            if (hitInfo == null || !hitInfo.InColumnHeader)
            {
                return;
            }

            // Only headers backed by an ExDataColumn are editable; other headers are ignored.
            var grColumn = hitInfo.Column.Tag as ExDataColumn;
            if (grColumn == null)
            {
                return;
            }

            this.EditCalcColumn(grColumn);
            e.Handled = true;
        }

        private void OnExecuteMethod(object param)
        {
            var openFileDialog = new OpenFileDialog { Filter = "Файл шаблона (*.s3с)|*.s3с" };
            bool? result = openFileDialog.ShowDialog(WindowHelper.GetWindow(this));
            if (!(result == true))
            {
                return;
            }

            string f = openFileDialog.FileName;
            string schemaName = Path.GetFileNameWithoutExtension(f);
            string schemaShortName = schemaName;
            var schemelist = ImportSchema.SchemaList();
            int i = 1;
            // Picks a free name for the imported template: "name", then "name(Копия1)",
            // "name(Копия2)" and so on, checked against one snapshot of the schema list.
            while (ImportSchema.FindByName(schemelist, schemaShortName) != null)
            {
                schemaShortName = $"{schemaName}(Копия{i})";
                // The loop gives up after 10000 tries; the last generated name is then used even
                // if it is taken, so the save may overwrite or duplicate that schema.
                i++;
                if (i > 10000)
                {
                    break;
                }
            }

            var schema = new DALRETRO.Domain.Models.Settings.SchemaName { Name = schemaShortName };

            string schemaXml = File.ReadAllText(f);
            schema.XmlData = schemaXml;
            // A null table saves the XML read from the file as is, rather than building it from
            // the current column mapping.
            ImportSchema.SaveSchema(schema, null);
            this.LoadSchemes();
            this.comboSchemas.SelectedItem = schema.Name;
            // Applied only after LoadSchemes so the combo already holds the new name when it is
            // selected.
            this.ApplySchema(schema);
        }

        private void UpdateColumnsWidth()
        {
            foreach (GridColumn column in this.grid.Columns)
            {
                var excolumn = column.Tag as ExDataColumn;
                if (excolumn != null)
                {
                    excolumn.Width = column.ActualHeaderWidth;
                }
            }
        }

        private void bSaveSchema_ToFile_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateColumnsWidth();
            var needSave = false;
            foreach (ExDataColumn column in this.dataTable.Columns)
            {
                if (column.ParameterInfo != null && column.ParameterInfo.ParameterType != ParameterType.None)
                {
                    needSave = true;
                    break;
                }

            }
            if (!needSave)
            {
                DXMessageBox.Show(this, "Перед сохранением схемы необходимо назначить столбцы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            string schemeSholtName = this.comboSchemas.Text == null ? string.Empty : this.comboSchemas.Text.Trim();
            if (schemeSholtName.Length == 0)
            {
                DXMessageBox.Show(this, "Введите название схемы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var schema = ImportSchema.FindByName(ImportSchema.SchemaList(), schemeSholtName) ?? new DALRETRO.Domain.Models.Settings.SchemaName { Name = schemeSholtName };
            // The schema is saved to the database before the file dialog, so cancelling the dialog
            // still keeps the database copy.
            ImportSchema.SaveSchema(schema, this.dataTable);

            var saveFileDialog = new SaveFileDialog
            {
                DefaultExt = ".s3c",
                Filter = "Файл шаблона (*.s3с)|*.s3с",
                OverwritePrompt = true,
                FileName = schemeSholtName
            };
            bool? result = saveFileDialog.ShowDialog(WindowHelper.GetWindow(this));
            if (result != true)
            {
                return;
            }

            string f = saveFileDialog.FileName;
            // An existing file is deleted first; the dialog has already asked for overwrite
            // confirmation.
            if (File.Exists(f))
            {
                File.Delete(f);
            }
            schema.XMLDataDoc.Save(f, SaveOptions.None);
            this.LoadSchemes();
        }

        private async void bGuessColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            // FormatDt documents use the remote mapping service; any other document uses local
            // header recognition.
            if (this.document is FormatDt)
            {
                if (dataTable.Rows.Count == 0) return;

                this.ShowLoading();
                try
                {
                    // Grid updates are suspended during the remote call and resumed in finally,
                    // even when a failure returns early.
                    grid.BeginInit();
                    try
                    {
                        await new AISchemaService().AutoMap(document, dataTable);

                        this.spinEditStartRow.EditValue = this.dataTable.StartRowImport;
                    }
                    catch (InternetException)
                    {
                        this.ShowToast("Сервис анализа данных не доступен. Попробуйте позже.", 5000);
                        return;
                    }
                    catch (ServiceUnavailableException)
                    {
                        this.ShowToast("Сервис анализа данных не доступен. Попробуйте позже.", 5000);
                        return;
                    }
                    catch (ServiceTimeoutException)
                    {
                        this.ShowToast("Сервис анализа данных перегружен. Попробуйте позже.", 5000);
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.ShowToast($"Произошла непредвиденная ошибка. {ex.GetType()}", 5000);
                        return;
                    }
                    finally
                    {
                        grid.EndInit();
                    }

                    this.SetHeaderColumns();
                    this.RefreshSendDataButtons();

                    ShowToast("Выполнено автоматическое сопоставление столбцов. Проверьте правильность сопоставления перед загрузкой.",
                        5000);
                }
                finally
                {
                    HideLoading();
                }
            }
            else
            {
                ParameterFinder pf = new ParameterFinder(this.dataTable);
                pf.TryRecognizeColumnParameter();
                // HeaderRowIndex is 0-based and the first data row follows it, so the 1-based
                // start row is the index plus 2, e.g. header index 0 gives start row 2.
                this.spinEditStartRow.EditValue = pf.HeaderRowIndex + 2;
                this.SetHeaderColumns();
                this.RefreshSendDataButtons();
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            this.menuItemCopy.IsEnabled = this.AllowCopyParameters();
            this.menuItemPaste.IsEnabled = this.AllowPasteParameters();
        }

        private void bSendToPresentedDocuments_Click(object sender, RoutedEventArgs e)
        {
            ExDataColumn codeColumn = null;
            ExDataColumn numberColumn = null;
            ExDataColumn nameColumn = null;
            foreach (ExDataColumn column in this.dataTable.Columns)
            {
                if (column.ParameterInfo == null) continue;
                switch (column.ParameterInfo.ParameterType)
                {
                    case ParameterType.PresentedDocumentCode:
                        codeColumn = column;
                        break;
                    case ParameterType.PresentedDocumentName:
                        nameColumn = column;
                        break;
                    case ParameterType.PresentedDocumentNumber:
                        numberColumn = column;
                        break;
                }

                // Stops scanning once all three document columns are found; if a type is mapped
                // more than once, the last match before then wins.
                if (codeColumn != null && numberColumn != null && nameColumn != null)
                {
                    break;
                }
            }

            var incomlDataFound = codeColumn == null || numberColumn == null || nameColumn == null;
            if (!incomlDataFound)
            {
                // Any row from the start row on with an empty code, name or number marks the data
                // as incomplete; the check stops at the first such row.
                for (int i = this.dataTable.StartRowImport - 1; i < this.dataTable.Rows.Count; i++)
                {
                    CellDataType c = (CellDataType)this.dataTable.Rows[i][codeColumn];
                    CellDataType n = (CellDataType)this.dataTable.Rows[i][nameColumn];
                    CellDataType nm = (CellDataType)this.dataTable.Rows[i][numberColumn];
                    // Code only needs a non-null value; name and number must also be non-blank
                    // strings.
                    if (c.ValidValue == null ||
                        n.ValidValue == null || ((string)n.ValidValue).Trim().Length == 0 ||
                        nm.ValidValue == null || ((string)nm.ValidValue).Trim().Length == 0)
                    {
                        incomlDataFound = true;
                        break;
                    }
                }
            }

            if (incomlDataFound)
            {
                if (DXMessageBox.Show(this, "Указаны не все обязательные параметры.\r\nПозиции, в которых не хватает таких данных, как код документа,\r\nномер документа и наименование, не будут импортированы в базу.\r\nПродолжить?", "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // The user can still abort here when the table contains validation errors.
            if (!this.ProceedOnErrors()) return;

            // This state makes closing the window ask for confirmation and interrupt while
            // documents are being written.
            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                this.SetProgress(1, "Добавление документов");
                using (this.impDoc = new ImportDocument(this.dataTable))
                {
                    this.impDoc.ProgressChanged += ((s, a) =>
                    {
                        this.SetProgress(a.ProgressPercentage, "Добавление документов");
                    });

                    using (SqlConnection conn = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
                    {
                        conn.Open();
                        // The document object is cast to a collection of Document, so this path
                        // expects that type.
                        this.AddedPresentedDocumentsCount = this.impDoc.AddPresentedDocuments((ICollection<Document>)this.document, conn);
                        conn.Close();
                    }
                }

                // The field is cleared after the using block so nothing keeps the disposed
                // importer.
                this.impDoc = null;
                this.SetProgress(0, string.Empty);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            // The completion handler runs only when the import was not interrupted; the window
            // closes in either case.
            if (!this.isInterrupt)
            {
                this.OnImportCompleate();
            }
            this.Close();
        }

        private void bSendToEnsTruIdentifiers_Click(object sender, RoutedEventArgs e)
        {
            if (!this.ProceedOnErrors()) return;

            this.importWindowState = ImportWindowState.DocumentGeneration;
            try
            {
                this.SetProgress(1, "Добавление идентификаторов");
                using (this.impDoc = new ImportDocument(this.dataTable))
                {
                    this.impDoc.ProgressChanged += ((s, a) =>
                    {
                        this.SetProgress(a.ProgressPercentage, "Добавление идентификаторов");
                    });

                    // The identifiers are saved through the catalog and added to the list that
                    // the ENS TRU window shows.
                    this.AddedEnsTruIdentifiersCount = this.impDoc.AddEnsTruIdentifiers((ICollection<EnsTruIdentifier>)this.document,
                        Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.Save);
                }

                this.impDoc = null;
                this.SetProgress(0, string.Empty);
            }
            finally
            {
                this.importWindowState = ImportWindowState.None;
            }

            if (!this.isInterrupt)
            {
                this.OnImportCompleate();
            }
            this.Close();
        }

#if false // repeat: AddedPresentedDocumentsCount and AddedEnsTruIdentifiersCount stand in ImportWindow.xaml.cs
        public int AddedPresentedDocumentsCount { get; set; }

        public int AddedEnsTruIdentifiersCount { get; set; }
#endif

        private void presentedDocumentCode_Loaded(object sender, RoutedEventArgs e)
        {
            var codeCombo = (ComboBoxEdit)sender;
            codeCombo.ItemsSource = this.GetPresentedDocumentCodeList();
            codeCombo.EditValueConverter = this.presentedDocumentCodeConverter;
        }

        private void LookUpEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.View is TableView)
            {
                ((TableView)grid.View).PostEditor();
            }
        }

        private void RestrictionSignEditor_RestrictionSignChanged(object sender, EventArgs e)
        {
            if (grid.View is TableView)
            {
                ((TableView)grid.View).CloseEditor();
            }
        }

        private void comboTransportMark_Loaded(object sender, RoutedEventArgs e)
        {
            var numberCombo = (ComboBoxEdit)sender;
            numberCombo.ItemsSource = this.formatDTCatalogsManager.TransportMarks;
            numberCombo.EditValueConverter = this.transportMarkToDisplayNameConverter;
        }

        private void ensTruIdentifierCode_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
