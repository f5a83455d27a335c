using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Дополнительные условия передачи товаров
    /// </summary>
    public class GoodsTransferDto
    {
        /// <summary>
        /// УИД <see cref="Guid"/>
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Название условий
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Признак из Казахстана
        /// </summary>
        public int KAZ { get; set; }

        /// <summary>
        /// Признак из России
        /// </summary>
        public int RUS { get; set; }

        /// <summary>
        /// Признак из Беларуси
        /// </summary>
        public int BEL { get; set; }

        /// <summary>
        /// Дата начала действия записи
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата окончания действия записи
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Признак из Армении
        /// </summary>
        public int ARM { get; set; }

        /// <summary>
        /// Признак из Киргизии
        /// </summary>
        public int KGZ { get; set; }
    }
}
