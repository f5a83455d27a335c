/*
 * Turns each issue of the converter's report into one error line of the load results. The error
 * type and text are chosen by the issue's kind.
 */
using TemplateXform;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Turns the converter's report into lines of the "load results" window.
    /// </summary>
    public static class ConversionReportMapper
    {
        /// <summary>
        /// Null report or result does nothing. Lines are appended after any errors the result
        /// already has.
        /// </summary>
        public static void Map(ConversionReport report, FileImportResult result)
        {
            if (report == null || result == null)
            {
                return;
            }

            foreach (ConversionIssue issue in report.Issues)
            {
                // The repeat note appears only for more than one occurrence; Count 3 adds "
                // (встречается 3 раз)".
                string count = issue.Count > 1 ? " (встречается " + issue.Count + " раз)" : string.Empty;
                switch (issue.Kind)
                {
                    case ConversionIssueKind.Unrecognized:
                        result.Errors.Add(new FileImportError(FileImportErrorType.UnrecognizedTag,
                            "Нераспознанный тег \"" + issue.Name + "\"" + count,
                            "Путь: " + issue.Path + "; значение: " + issue.Value));
                        break;
                    // Unbound tags use the same error type as unrecognized ones, adding the
                    // template comment in brackets when there is one.
                    case ConversionIssueKind.Unbound:
                        string comment = string.IsNullOrEmpty(issue.Comment) ? string.Empty : " (" + issue.Comment + ")";
                        result.Errors.Add(new FileImportError(FileImportErrorType.UnrecognizedTag,
                            "Тег \"" + issue.Name + "\" не привязан к свойству в шаблоне" + comment + count,
                            "Путь: " + issue.Path + "; значение: " + issue.Value));
                        break;
                    // Any other kind becomes a load error carrying the issue's exception and
                    // without the repeat note.
                    default:
                        result.Errors.Add(new FileImportError(FileImportErrorType.LoadError,
                            "Ошибка преобразования тега \"" + issue.Name + "\" (" + issue.Path + ")",
                            issue.Exception));
                        break;
                }
            }
        }
    }
}
