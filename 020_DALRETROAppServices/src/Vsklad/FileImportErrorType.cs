using System.ComponentModel;

namespace DALRETRO.AppServices.Vsklad
{
    public enum FileImportErrorType
    {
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
