using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Характер сделки
    /// </summary>
    public class DealCharacterDto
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

    }
}
