using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Категория НТМ 
    /// </summary>
    public class KEDEN_NTMTABDto
    {
        /// <summary>
        /// Код нетарифной меры регулирования
        /// </summary>
        public string NTM_COD { get; set; }

        /// <summary>
        /// С
        /// </summary>
        public DateTime VALID_FROM { get; set; }

        /// <summary>
        /// По
        /// </summary>
        public DateTime? VALID_TO { get; set; }

        /// <summary>
        /// Код категории нетарифой меры регулирования
        /// </summary>
        public string NTM_CAT { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string NTM_NAM { get; set; }

        /// <summary>
        /// Наименование 1
        /// </summary>
        public string NTM_NAM1 { get; set; }

        /// <summary>
        /// Наименование 2
        /// </summary>
        public string NTM_NAM2 { get; set; }
        /// <summary>
        /// Полное наименование 1
        /// </summary>
        public string NTM_FNAM1 { get; set; }

        /// <summary>
        /// Полное наименование 2
        /// </summary>
        public string NTM_FNAM2 { get; set; }

        /// <summary>
        /// Полное наименование 3
        /// </summary>
        public string NTM_FNAM3 { get; set; }

        /// <summary>
        /// Дата последнего изменения записи
        /// </summary>
        public DateTime? MODIFY_TIME { get; set; }

        /// <summary>
        /// Признак удаления
        /// </summary>
        public int? FLG_REM { get; set; }
        /// <summary>
        /// Множественность применения
        /// </summary>
        public int NTM_MUL { get; set; }

        /// <summary>
        /// NTM_NAM по которому будет произведено ранжирование
        /// </summary>
        public string FNAME_PR { get; set; }
    }
}
