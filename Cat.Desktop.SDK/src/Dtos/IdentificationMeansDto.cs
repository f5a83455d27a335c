using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Классификатор типов маркировочных и идентификационных средств
    /// </summary>
    public class IdentificationMeansDto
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
