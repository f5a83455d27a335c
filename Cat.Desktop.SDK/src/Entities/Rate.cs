using System;

namespace Cat.Desktop.SDK.Entities
{
    /// <summary>
    /// Ставка
    /// </summary>
    public class Rate : IRate
    {
        /// <summary>
        /// Схема таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_SCHEMA = "dbo";

        /// <summary>
        /// Имя таблицы в локальном хранилище 
        /// </summary>
        public const string TABLE_NAME = "Rates";

        /// <summary>
        /// УИД <see cref="Guid"/>
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Код группы
        /// </summary>
        public string GroupeCode { get; set; }

        /// <summary>
        /// Примечание
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, процент
        /// </summary>
        public decimal TaxAdvalor { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, конкретная (нескольно видов ставок таможенной пошлины отличающиеся по курсу)
        /// </summary>
        public decimal TaxSpecific { get; set; }

        /// <summary>
        /// Стоимость/вес для адвалорных ставок
        /// </summary>
        public decimal TaxBase { get; set; }

        /// <summary>
        /// Единица измерения веса в конкретной части ставки таможенного тарифа
        /// </summary>
        public Guid? TaxUnitId { get; set; }

        /// <summary>
        /// Вид валюты в конкретной части ставки таможенного тарифа
        /// </summary>
        public Guid? TaxCurrencyId { get; set; }

        /// <summary>
        /// Decrypt fills this from CData as a byte, so after decryption it is 0–255. A key missing
        /// from CData gives 0.
        /// </summary>
        public short TaxSign { get; set; }

        /// <summary>
        /// A short, which SqliteBulkInsertHelper binds as INTEGER.
        /// </summary>
        public short HasException { get; set; }

        /// <summary>
        /// Дата окончания действия ставки
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Дата начала действия ставки
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// Nullable, and Decrypt does not touch it.
        /// </summary>
        public short? TaxEmpty { get; set; }

        /// <summary>
        /// Рассчетная формула
        /// </summary>
        public string RateDetail { get; set; }

        /// <summary>
        /// Порядковый номер этапа таможенного тарифа
        /// </summary>
        public short? RateId { get; set; }

        /// <summary>
        /// Non-nullable, unlike IdPPBegins and IdPPEnds.
        /// </summary>
        public Guid PPId { get; set; }

        /// <summary>
        /// ПП действия с <see cref="Guid"/>
        /// </summary>
        public Guid? IdPPBegins { get; set; }

        /// <summary>
        /// ПП действия по <see cref="Guid"/>
        /// </summary>
        public Guid? IdPPEnds { get; set; }

        /// <summary>
        /// Признак "Архивная ставка"
        /// </summary>
        public bool Arh_sign { get; set; }

        /// <summary>
        /// Stored as INTEGER 0 or 1 by the bulk insert helper.
        /// </summary>
        public bool Ignore_Sign { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, процент для вида ставки
        /// </summary>
        public decimal? TaxAdvalor2 { get; set; }

        /// <summary>
        /// Ставка таможенной пошлины, конкретная (нескольно видов ставок таможенной пошлины отличающиеся по курсу) для вида ставки
        /// </summary>
        public decimal? TaxSpecific2 { get; set; }

        /// <summary>
        /// Стоимость/вес для адвалорных ставок для вида ставки 
        /// </summary>
        public decimal? TaxBase2 { get; set; }

        /// <summary>
        /// Единица измерения веса в конкретной части ставки таможенного тарифа для вида ставки
        /// </summary>
        public Guid? TaxUnitId2 { get; set; }

        /// <summary>
        /// Вид валюты в конкретной части ставки таможенного тарифа для вида ставки
        /// </summary>
        public Guid? TaxCurrencyId2 { get; set; }

        /// <summary>
        /// Decrypt fills this from CData as byte?, so it is null when the key is absent and
        /// otherwise 0–255.
        /// </summary>
        public short? TaxSign2 { get; set; }

        /// <summary>
        /// Decrypt fills this from CData as a byte, and a missing key gives 0.
        /// </summary>
        public short TaxesCalc { get; set; }

        /// <summary>
        /// A plain bool that is not part of CData.
        /// </summary>
        public bool VTO_sign { get; set; }

        /// <summary>
        /// Префикс
        /// </summary>
        public string Pref { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Признак доступности для ЭТТ
        /// </summary>
        public bool Ett_sign { get; set; }

        /// <summary>
        /// An int column that Decrypt does not touch.
        /// </summary>
        public int RTX_COD { get; set; }

        /// <summary>
        /// Дополнительный код
        /// </summary>
        public string AddCode { get; set; }

        /// <summary>
        /// Класс ставки пошлины
        /// </summary>
        public int RateClass { get; set; }

        /// <summary>
        /// Код порядка уплаты
        /// </summary>
        public string PaymentCode { get; set; }


        /// <summary>
        /// Зашифрованные поля
        /// </summary>
        public string CData { get; set; }

        /// <summary>
        /// A plain string column that is kept outside CData.
        /// </summary>
        public string ReducedNdsDocCodes { get; set; }
    }
}
