using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Особенности действия НТМ
    /// </summary>
    public class KEDEN_NTMTARDto
    {
        /// <summary>
        /// Код нетарифной меры регулирования
        /// </summary>
        public string NTM_COD { get; set; }

        /// <summary>
        /// Код ТН ВЭД
        /// </summary>
        public string HS_COD { get; set; }

        /// <summary>
        /// С
        /// </summary>
        public DateTime VALID_FROM { get; set; }

        /// <summary>
        /// По
        /// </summary>
        public DateTime? VALID_TO { get; set; }

        /// <summary>
        /// Код разрешительного документа 1
        /// </summary>
        public string B37 { get; set; }

        /// <summary>
        /// Код категории нетарифой меры регулирования
        /// </summary>
        public string NTM_CAT { get; set; }

        /// <summary>
        /// Код процедуры
        /// </summary>
        public string PROCEDURE_CODE { get; set; }

        /// <summary>
        /// Запрет/ограничения (по предмету НТМ)
        /// </summary>
        public string PROHIBITION { get; set; }

        /// <summary>
        /// Тип особенности действия
        /// </summary>
        public string TYPE { get; set; }
    }
}
