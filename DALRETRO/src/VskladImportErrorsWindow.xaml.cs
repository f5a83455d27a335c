/*
 * Lists the errors from one file import in a grid, grouped by error type, and can write them to a
 * UTF-8 text file. The constructor sorts the errors once, and both the grid and the save routine
 * use that sorted list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.Xpf.Core;
using Microsoft.Win32;

using DALRETRO.AppServices.Vsklad;

namespace DALRETRO {
    /// <summary>
    /// Окно со списком ошибок загрузки файла для приёмки по импорту.
    /// Ошибки отсортированы по типу.
    /// </summary>
    public partial class VskladImportErrorsWindow : DXWindow {
        public VskladImportErrorsWindow(FileImportResult result) {
            InitializeComponent();

            _result = result;
            // OrderBy is a stable sort, so errors of the same type keep their original relative
            // order.
            _errors = result.Errors.OrderBy(a => GetTypeOrder(a.Type)).ToList();

            grid.ItemsSource = _errors;
        }

        private readonly FileImportResult _result;
        private readonly List<FileImportError> _errors;

        private static int GetTypeOrder(FileImportErrorType type) {
            switch (type) {
            case FileImportErrorType.Circular:
                return 0;
            case FileImportErrorType.MissingMaterials:
                return 1;
            case FileImportErrorType.VersionRisk:
                return 2;
            case FileImportErrorType.Message:
                return 3;
            // Any type not listed gets rank 4 and so sorts after all the named ones.
            default:
                return 4;
            }
        }

        private void bSaveToFile_Click(object sender, RoutedEventArgs e) {
            // The suggested name uses the source file name without its extension: "goods.xlsx"
            // gives "Ошибки загрузки goods". With no source name, a generic name is offered.
            var baseName = string.IsNullOrEmpty(_result.SourceFileName) ? string.Empty : Path.GetFileNameWithoutExtension(_result.SourceFileName);
            var saveFileDialog = new SaveFileDialog {
                FileName = string.IsNullOrEmpty(baseName) ? "Ошибки загрузки файла" : "Ошибки загрузки " + baseName,
                Filter = "*.txt|*.txt"
            };

            var dialogResult = saveFileDialog.ShowDialog(this);
            // ShowDialog returns a nullable bool, and only an explicit true leads to writing the
            // file.
            if (dialogResult == true) {
                // The layout is an optional file line and a date line, then for each error a blank
                // line, its title, and its details when they are non-empty.
                var sb = new StringBuilder();
                if (!string.IsNullOrEmpty(_result.SourceFileName)) {
                    sb.AppendLine("Файл: " + _result.SourceFileName);
                }
                sb.AppendLine("Дата: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm"));

                foreach (var error in _errors) {
                    sb.AppendLine();
                    sb.AppendLine(error.Title);
                    if (!string.IsNullOrEmpty(error.Details)) {
                        sb.AppendLine(error.Details);
                    }
                }

                // A write failure is reported in a message box rather than propagated, and the
                // window stays open.
                try {
                    File.WriteAllText(saveFileDialog.FileName, sb.ToString(), Encoding.UTF8);
                } catch (Exception exception) {
                    MessageBox.Show(this, "Не удалось сохранить файл: " + exception.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
