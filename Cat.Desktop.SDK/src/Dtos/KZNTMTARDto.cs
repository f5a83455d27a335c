using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Тарифные меры 
    /// </summary>
    public class KZNTMTARDto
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
    }
}
