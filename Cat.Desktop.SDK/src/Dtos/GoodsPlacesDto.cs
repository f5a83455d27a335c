using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Указание места доставки товаров 
    /// </summary>
    public class GoodsPlacesDto
    {
        /// <summary>
        /// УИД <see cref="Guid"/>
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Признак KAZ <see cref="bool"/>
        /// </summary>
        public bool KAZ { get; set; }

        /// <summary>
        /// Признак RUS <see cref="bool"/>
        /// </summary>
        public bool RUS { get; set; }

        /// <summary>
        /// Признак BEL <see cref="bool"/>
        /// </summary>
        public bool BEL { get; set; }

        /// <summary>
        /// Дата начала <see cref="DateTime"/>
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата конца <see cref="DateTime"/>
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
