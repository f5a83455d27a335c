using System;

namespace Cat.Desktop.SDK.Entities
{
    /// <summary>
    /// Классификация порядка уплаты
    /// </summary>
    public class PaymentSpecific
    {
        /// <summary>
        /// Схема таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_SCHEMA = "dbo";

        /// <summary>
        /// Имя таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_NAME = "PaymentSpecific";

        /// <summary>
        /// УИД типа <see cref="Guid"/>
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Код типа <see cref="string"/>
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Наименование типа <see cref="string"/>
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// An integer language identifier, the same type as LanguagesDto.ID.
        /// </summary>
        public int Lang { get; set; }

        /// <summary>
        /// SqliteBulkInsertHelper writes booleans as INTEGER 0 or 1.
        /// </summary>
        public bool Payable { get; set; }

        /// <summary>
        /// KAZ, RUS and BEL are independent flags, so a record may carry any combination.
        /// </summary>
        public bool KAZ { get; set; }

        public bool RUS { get; set; }

        public bool BEL { get; set; }

        /// <summary>
        /// Начало действия записи
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Окончание действия записи
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
