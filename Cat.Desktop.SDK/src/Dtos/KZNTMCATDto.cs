using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Категория НТМ 
    /// </summary>
    public class KZNTMCATDto
    {
        /// <summary>
        /// Код категории нетарифой меры регулирования
        /// </summary>
        public string NTM_CAT { get; set; }

        /// <summary>
        /// С
        /// </summary>
        public DateTime VALID_FROM { get; set; }

        /// <summary>
        /// По
        /// </summary>
        public DateTime? VALID_TO { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string CAT_NAM { get; set; }

        /// <summary>
        /// Наименование 1
        /// </summary>
        public string CAT_NAM1 { get; set; }

        /// <summary>
        /// Наименование 2
        /// </summary>
        public string CAT_NAM2 { get; set; }

        /// <summary>
        /// Полное наименование 1
        /// </summary>
        public string CAT_FNAM1 { get; set; }

        /// <summary>
        /// Полное наименование 2
        /// </summary>
        public string CAT_FNAM2 { get; set; }

        /// <summary>
        /// Полное наименование 3
        /// </summary>

        public string CAT_FNAM3 { get; set; }
        /// <summary>
        /// Дата последнего изменения записи
        /// </summary>
        public DateTime? MODIFY_TIME { get; set; }

        /// <summary>
        /// Признак удаления
        /// </summary>
        public int? FLG_REM { get; set; }
    }
}
