using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Страна
    /// </summary>
    public class CountryDto
    {
        /// <summary>
        /// УИД <see cref="Guid"/> 
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Код <see cref="string"/> 
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Полное наименование <see cref="string"/> 
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Краткое наименование <see cref="string"/> 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// На латинице, код 3 символа
        /// </summary>
        public string CodeLat { get; set; }

        /// <summary>
        /// На латинице, код 2 символа
        /// </summary>
        public string CodeLat2 { get; set; }

        /// <summary>
        /// Начало действия записи
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Окончание действия записи
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
