using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Вид мер таможенно-тарифного регулирования
    /// </summary>
    public class MeasureSupportTTDto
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
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Признак KAZ
        /// </summary>
        public bool KAZ { get; set; }

        /// <summary>
        /// Признак RUS
        /// </summary>
        public bool RUS { get; set; }

        /// <summary>
        /// Признак BEL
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
