/*
 * A plain persisted entity with a number, a name and an optional date. It also holds three
 * nullable links (CountryID, GR_ID, InsteadOfID), a nullable RateID and seven independent boolean
 * flags, with no logic or change notification of its own.
 */
namespace DALRETRO.Domain.Models.Rates
{
    using Cat.Desktop.SDK.Entities;

    #region using

    using System;

    #endregion

    /// <summary>
    /// Вид правила для ПИ и АИ
    /// </summary>
    public class GovermentResolutions : EntityBase, IGovermentResolutions
    {
        /// <summary>
        /// Номер
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime ?Date { get; set; }
        public Guid ?CountryID { get; set; }
        public Guid ?GR_ID { get; set; }
        public int? RateID { get; set; }
        /// <summary>
        /// Rate1 to Rate7 are separate flags, and nothing in this class ties them to RateID or to
        /// each other.
        /// </summary>
        public bool Rate1 { get; set; }
        public bool Rate2 { get; set; }
        public bool Rate3 { get; set; }
        public bool Rate4 { get; set; }
        public bool Rate5 { get; set; }
        public bool Rate6 { get; set; }
        public bool Rate7 { get; set; }
        public Guid? InsteadOfID { get; set; }
    }
}
