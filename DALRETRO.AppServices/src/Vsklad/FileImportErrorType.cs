using System.ComponentModel;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Kind of a line of the "load results" window; the window lists circular references,
    /// missing materials, version risks and messages first.
    /// </summary>
    public enum FileImportErrorType
    {
        [Description("Циклическая ссылка")]
        Circular,
        [Description("Отсутствуют материалы")]
        MissingMaterials,
        [Description("Риск несовместимости версии")]
        VersionRisk,
        [Description("Сообщение")]
        Message,
        [Description("Нераспознанный тег")]
        UnrecognizedTag,
        [Description("Ошибка загрузки")]
        LoadError,
        [Description("Шаблон не найден")]
        TemplateNotFound,
        [Description("Превышена длина поля")]
        FieldTooLong
    }
}
