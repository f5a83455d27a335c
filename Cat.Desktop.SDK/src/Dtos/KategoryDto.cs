using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Классификатор категории на срок установления отдельных видов обеспечения
    /// </summary>
    public class KategoryDto
    {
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
        /// A byte, so 0–255, bound as INTEGER by the bulk insert helper.
        /// </summary>
        public byte Type { get; set; }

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
