using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Таможенные сборы
    /// </summary>
    public class RateSborDto
    {
        /// <summary>
        /// УИД типа <see cref="Guid"/>
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Группа кодов для возмещения расходов
        /// </summary>
        public string GroupeCode { get; set; }

        /// <summary>
        /// Примечание <see cref="string"/>
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, процент
        /// </summary>
        public decimal TaxAdvalor { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, конкретная (нескольно видов ставок таможенной пошлины отличающиеся по курсу)
        /// </summary>
        public decimal TaxSpecific { get; set; }

        /// <summary>
        /// Decrypt does not set this, so it keeps the value read from the row.
        /// </summary>
        public Guid? TaxUnitId { get; set; }

        /// <summary>
        /// Decrypt overwrites this from CData, and a missing key gives null.
        /// </summary>
        public Guid? TaxCurrencyId { get; set; }

        /// <summary>
        /// Дата начала действия ставки
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Дата окончания действия ставки
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Not part of CData, so Decrypt leaves it unchanged.
        /// </summary>
        public short? TaxSign { get; set; }

        public string? Comment { get; set; }

        public string CurLat { get; set; }

        public string ShotName { get; set; }

        /// <summary>
        /// Зашифрованные поля
        /// </summary>
        public string CData { get; set; }
    }
}
