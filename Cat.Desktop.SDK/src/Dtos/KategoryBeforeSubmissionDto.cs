using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Классификатор категории на срок установления отдельных видов обеспечения
    /// </summary>
    public class KategoryBeforeSubmissionDto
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
        /// Начало действия записи
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Окончание действия записи
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
