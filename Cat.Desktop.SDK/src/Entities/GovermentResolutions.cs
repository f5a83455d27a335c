using System;

namespace Cat.Desktop.SDK.Entities
{
    /// <summary>
    /// Постановления правительства
    /// </summary>
    public class GovermentResolutions : IGovermentResolutions
    {
        /// <summary>
        /// УИД
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Номер
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Наименование 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Дата постановления
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// УИД страны
        /// </summary>
        public Guid? CountryID { get; set; }

        /// <summary>
        /// УИД классификации
        /// </summary>
        public Guid? GR_ID { get; set; }

        /// <summary>
        /// An int, while the other identifiers of this class are Guids.
        /// </summary>
        public int? RateID { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 1
        /// </summary>
        public bool Rate1 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 2
        /// </summary>
        public bool Rate2 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 3
        /// </summary>
        public bool Rate3 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 4
        /// </summary>
        public bool Rate4 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 5
        /// </summary>
        public bool Rate5 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 6
        /// </summary>
        public bool Rate6 { get; set; }

        /// <summary>
        /// Ставки таможенной пошлины 7
        /// </summary>
        public bool Rate7 { get; set; }

        /// <summary>
        /// A nullable Guid reference that stays null when the record has none.
        /// </summary>
        public Guid? InsteadOfID { get; set; }
    }
}
