using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Условия поставки
    /// </summary>
    public class DeliveryTermsDto
    {
        /// <summary>
        /// УИД <see cref="Int32"/>
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Дата начала действия записи
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата окончания действия записи
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
