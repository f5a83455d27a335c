using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Классификация организаций выдающих документы
    /// </summary>
    public class DocOrganizationDto
    {
        /// <summary>
        /// УИД типа <see cref="Guid"/>
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Наименование типа <see cref="string"/>
        /// </summary>
        public string Name { get; set; }
    }
}
