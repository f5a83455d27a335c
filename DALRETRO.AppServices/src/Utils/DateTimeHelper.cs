using System;

namespace DALRETRO.AppServices.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Версия документа для показа: номер ревизии и её время (хранится в UTC) в местном времени.
        /// Без даты — пустая строка.
        /// </summary>
        public static string DateTimeToLocalString(DateTime? date, int revisionNum)
        {
            if (date == null)
                return string.Empty;

            return $"{revisionNum} от {date.Value.ToLocalTime():dd.MM.yyyy HH:mm:ss}";
        }
    }
}
