/*
 * Names the parameters a product row can carry. Each member pairs a fixed number with a Russian
 * label in a System.ComponentModel Description attribute, which can be read through reflection.
 * Values 1 to 96 cover declaration and specification data such as line numbers, codes, quantities,
 * weights, costs, rates, payments and marking data, and 97 to 174 cover the merge-invoice import.
 * Every member has its value written out, so adding or moving one does not renumber the rest, and
 * a new member needs a number not yet used.
 */
using System;
using System.ComponentModel;

namespace DALRETRO.Domain.Enum
{
	public enum VskladParameterType
	{
		/// <summary>
		/// Zero is the default value of the type and carries no Description, so a lookup of the
		/// attribute on None finds nothing.
		/// </summary>
		None = 0,
		/// <summary>
		/// The line number of the goods in the declaration (box 32) is a separate member from the
		/// specification's line number at 2.
		/// </summary>
		[Description("Номер товара ДТ (гр. 32)")]
		DTProductNumber = 1,
		[Description("Номер товара спецификации")]
		SpecificationProductNumber = 2,
		[Description("Код ТНВЭД")]
		Tnved = 3,
		[Description("Доп. код")]
		DopCode = 4,
 		/// <summary>
 		/// Quantity, its unit code and its unit name are three members, 5 to 7, so each one can be
 		/// mapped on its own.
 		/// </summary>
 		[Description("Кол-во товара")]
		GoodsQuantity = 5,
 		[Description("Код ед.изм. кол-ва")]
		UnitQualifierCode = 6,
		[Description("Наименование ед.изм. кол-ва")]
		UnitQualifierName = 7,
  		[Description("Вес брутто")]
		Brutto = 8,
		[Description("Вес нетто")]
		Netto = 9,
 		[Description("Наименование товара")]
		Name = 10,
 		/// <summary>
 		/// Invoice cost appears twice: 11 in the contract currency and 12 in tenge, each its own
 		/// parameter.
 		/// </summary>
 		[Description("Фактурная стоимость в валюте")]
		InvoiceCost = 11,
		[Description("Фактурная стоимость в тенге")]
		InvoiceCostNat= 12,
		/// <summary>
		/// Preferences 13 to 16 follow the order fee, duty, excise, VAT, which is the same order
		/// the rate and payment pairs use from 20 on.
		/// </summary>
		[Description("Преференция сбора")]
		PrefSbor = 13,
		[Description("Преференции пошлины")]
		PrefDuty = 14,
		[Description("Преференция акциза")]
		PrefExcise = 15,
		[Description("Преференция НДС")]
		PrefNDS = 16,
		[Description("Производитель")]
		Manufacturer = 17,
		[Description("Артикул")]
		Article = 18,
		[Description("Идентификатор (из спец-и)")]
		Identifier = 19,

    	/// <summary>
    	/// From 20 to 33 members come in pairs: each even value is a rate and the odd value after
    	/// it is the matching payment. The pairs cover fee (20, 21), duty, excise, VAT, safeguard,
    	/// anti-dumping and special duty (32, 33).
    	/// </summary>
    	[Description("Ставка таможенного сбора")]
		RateSbor = 20,
		[Description("Таможенный сбор")]
		PaymentSbor = 21,

        [Description("Ставка таможенной пошлины")]
		RateDuty = 22,
		[Description("Таможенная пошлина")]
		PaymentDuty = 23,

    	[Description("Ставка акциза")]
		RateExcise = 24,
		[Description("Акциз")]
		PaymentExcise = 25,

		[Description("Ставка НДС")]
		RateNDS = 26,
		[Description("НДС")]
		PaymentNDS = 27,

		[Description("Ставка защитной пошлины")]
		RateSafeDuty = 28,
		[Description("Защитная пошлина")]
		PaymentSafeDuty = 29,

		[Description("Ставка антидемпинговой пошлины")]
		RateAntidemping = 30,
		[Description("Антидемпинговая пошлина")]
		PaymentAntidemping = 31,

    	[Description("Ставка специальной пошлины")]
		RateSpecial = 32,
		[Description("Специальная пошлина")]
		PaymentSpecial = 33,

		[Description("Курс валюты")]
		CurrencyRate = 34,
		/// <summary>
		/// A single value stands for every user-defined field, so the number alone does not say
		/// which field is meant.
		/// </summary>
		[Description("Пользовательское поле")]
		UserField = 35,
     	
		/// <summary>
		/// Values 36 to 39 hold cost price, customs payments without VAT, cost price without VAT
		/// and customs cost in tenge.
		/// </summary>
		[Description("Себестоимость")]
		CostPrice = 36,
		[Description("Тамож. платежи без НДС")]
		PaymentsWithoutNDS = 37,
		[Description("Себестоимость (без НДС)")]
		CostPriceWithoutNDS = 38,
		[Description("Таможенная стоимость в тенге")]
		CustomsCost = 39,

    	/// <summary>
    	/// Payment mode codes 40 to 43 cover duty, safeguard, anti-dumping and special duty; the
    	/// excise code sits apart at 82.
    	/// </summary>
    	[Description("Код пошлины")]
		PaymentModeCodeDuty = 40,
		[Description("Код защитной пошлины")]
		PaymentModeCodeSafeDuty = 41,
        [Description("Код антидемпинговой пошлины")]
		PaymentModeCodeAntidemping = 42,
		[Description("Код специальной пошлины")]
		PaymentModeCodeSpecial = 43,

		[Description("Код страны происхождения")]
		OriginCountryCode = 44,
		[Description("Страна происхождения")]
		OriginCountryName = 45,

    	[Description("Номер ДТ")]
		DTNumber = 46,
		[Description("Цена за ед.")]
		PricePerUnit = 47,
		[Description("Вид ставки")]
		TariffRateType = 48,

		[Description("Товарный знак")]
		TradeMark = 49,
		[Description("Марка товара")]
		GoodsMark = 50,
		[Description("Модель товара")]
		GoodsModel= 51,

 		/// <summary>
 		/// AdditionalExpenses (52) and its numbered forms 1 to 9 (55 to 63) are not contiguous,
 		/// because invoice number and date take 53 and 54.
 		/// </summary>
 		[Description("Дополнительные расходы")]
		AdditionalExpenses = 52,
 		[Description("Номер инвойса")]
		InvoiceNumber= 53,
		[Description("Дата инвойса")]
		InvoiceDate= 54,

 		[Description("Дополнительные расходы 1")]
		AdditionalExpenses1= 55,
 		[Description("Дополнительные расходы 2")]
		AdditionalExpenses2= 56,
		[Description("Дополнительные расходы 3")]
		AdditionalExpenses3 = 57,
		[Description("Дополнительные расходы 4")]
		AdditionalExpenses4= 58,
		[Description("Дополнительные расходы 5")]
		AdditionalExpenses5 = 59,
		[Description("Дополнительные расходы 6")]
		AdditionalExpenses6 = 60,
 		[Description("Дополнительные расходы 7")]
		AdditionalExpenses7 = 61,
        [Description("Дополнительные расходы 8")]
		AdditionalExpenses8 = 62,
		[Description("Дополнительные расходы 9")]
		AdditionalExpenses9 = 63,

        [Description("Себестоимость за одну единицу")]
		CostPriceOnUnit= 64,

		[Description("Серийные номера")]
		SerialNumbers = 65,
  		/// <summary>
  		/// The starred expenses member sits at 66, after the serial numbers, not next to the other
  		/// expense members.
  		/// </summary>
  		[Description("Дополнительные расходы *")]
		AdditionalExpensesAll = 66,

 		[Description("Номер поставки")]
		GoodsTSDeliveryNumber = 67,
		[Description("Номер С.Ф.")]
		GoodsTSInvoiceNumber = 68,
 		[Description("Номер спецификации")]
		SpecificationNumber = 69,

		/// <summary>
		/// These two labels name declaration boxes 46 and 37 rather than describing their content.
		/// </summary>
		[Description("Гр 46 ДТ")]
		StatisticalCost = 70,
		[Description("Гр 37 ДТ")]
		G37DT = 71,

 		[Description("Признак происхождения")]
		TariffRateAttribute = 72,

    	[Description("Товары РОП")]
		ROP = 73,

   		[Description("Стандарт (ГОСТ)")]
		GoodsStandard = 74,
		[Description("Сорт")]
		GoodsSort = 75,

   		[Description("Наименование сортимента для 4403")]
		WoodSortiment = 76,
		[Description("Порода древесины")]
		WoodKind = 77,
		[Description("Размеры")]
		Dimensions = 78,


		[Description("Дата выпуска")]
		DateIssue = 79,
  		[Description("Рабочий объем двигателя")]
		EngineVolumeQuanity = 80,

 		/// <summary>
 		/// Its label is the same text as RateExcise (24), so the label alone does not tell the two
 		/// apart; only the numbers differ.
 		/// </summary>
 		[Description("Ставка акциза")]
		RateExiseValue = 81,
 		[Description("Код акциза")]
		PaymentModeCodeExcise = 82,

		[Description("Отправитель")]
		Consignor = 83,
 		[Description("Получатель")]
		Consignee = 84,

 		[Description("Основные средства")]
		OS = 85,

 		[Description("Там. режим")]
		Procedure = 86,

		[Description("Код таможни")]
		CustomsCodeGA = 87,
 		[Description("Дата таможни")]
		DocumentDateGA = 88,
 		[Description("Номер документа")]
		DocumentNumberGA = 89,
  
 		[Description("Валюта контракта")]
		ContractCurrency = 90,

		[Description("МНР D0129")]
		NtmD0129 = 91,

		[Description("Сквозной номер")]
		SequentialNumber = 92,

		/// <summary>
		/// NTIN, GTIN and marking code take 93 to 95, between NtmD0129 (91) and NtmD0122 (96).
		/// </summary>
		[Description("NTIN")]
		Ntin = 93,
		[Description("GTIN")]
		Gtin = 94,
  		[Description("Код маркировки")]
		MarkingCode = 95,
		[Description("МНР D0122")]
		NtmD0122 = 96,
		/// <summary>
		/// Columns of the merge-invoice import (Vsklad/MergeInvoice/ImportWindow) from 97 on.
		/// </summary>
		[Description("Код товара (ID)")]
		ProductID = 97,
		/// <summary>
		/// The (импорт) suffix keeps this label distinct from Name (10). ProductCountry,
		/// PropertyExciseRate and Costs to Costs9 use the same suffix to stay distinct from earlier
		/// labels.
		/// </summary>
		[Description("Наименование товара (импорт)")]
		ProductName = 98,
		[Description("Штрихкод")]
		BarCode = 99,
		[Description("Описание товара")]
		ProductDescription = 100,
		[Description("Код товара")]
		ProductCode = 101,
		[Description("Товарная группа")]
		CustomsGroup = 102,
		[Description("Страна происхождения (импорт)")]
		ProductCountry = 103,
		/// <summary>
		/// The declaration reference of an imported product comes whole (104) and also split into
		/// series, number without series and line (105 to 107).
		/// </summary>
		[Description("Номер ДТ товара")]
		ProductGTD = 104,
		[Description("Серия ДТ товара")]
		ProductGTDSeries = 105,
		[Description("Номер ДТ товара (без серии)")]
		ProductGTDNumber = 106,
		[Description("Номер строки ДТ товара")]
		ProductGTDLine = 107,
		[Description("Код КТД")]
		ProductKTDCode = 108,
		[Description("Наименование КТД")]
		ProductKTDTitle = 109,
		[Description("Алкокод")]
		AlcoCode = 110,
		[Description("Маркировка товара")]
		MarkingOfTheGood = 111,
		[Description("Учетный код товара")]
		ProductAccountingCode = 112,
		[Description("Модификация товара")]
		ProductModification = 113,
		[Description("Серийный номер")]
		SerNum = 114,
		[Description("Крепость")]
		AlcVol = 115,
		[Description("Объем")]
		Volume = 116,
		[Description("Вид маркированной продукции")]
		MarkProductType = 117,
		[Description("Количество")]
		Amount = 118,
		[Description("Количество мест")]
		AmountPlace = 119,
		[Description("Количество в упаковке")]
		AmountPack = 120,
		[Description("Вес")]
		Weight = 121,
		/// <summary>
		/// Price (122) is followed by the discounted price, the discount amount, the discount in
		/// percent and the discounted sum, 123 to 126.
		/// </summary>
		[Description("Цена")]
		Price = 122,
		[Description("Цена со скидкой")]
		ProductBenefitsPrice = 123,
		[Description("Скидка с цены")]
		ProductBenefitsPriceDiscount = 124,
		[Description("Скидка с цены, %")]
		ProductBenefitsPriceDiscountPart = 125,
		[Description("Сумма со скидкой")]
		ProductBenefitsSumCost = 126,
		[Description("Цвет")]
		ProductCharColor = 127,
		[Description("Размер")]
		ProductCharSize = 128,
		[Description("Материал")]
		ProductCharMaterial = 129,
		[Description("Перо")]
		SpecFeather = 130,
		[Description("Шлям")]
		SpecShlyam = 131,
		[Description("Пух")]
		SpecPuh = 132,
		[Description("Информация о товаре")]
		ProductInfo = 133,
		[Description("Коэффициент продажи")]
		PropertySaleCoef = 134,
		[Description("Комментарий к товару")]
		PropertyItemComment = 135,
		[Description("Номер склада")]
		PropertyStockNum = 136,
		[Description("Место хранения")]
		PropertyStockPlace = 137,
		[Description("Штрихкод тары")]
		PropertyBarCodeTare = 138,
		[Description("Штрихкод торговый")]
		PropertyBarCodeTrade = 139,
		[Description("Ставка акциза (импорт)")]
		PropertyExciseRate = 140,
		/// <summary>
		/// Accrual data takes 141 to 146: the accrual, its summed weight, sum, charge method, rate
		/// and rate value.
		/// </summary>
		[Description("Начисление")]
		AddedCostAccrual = 141,
		[Description("Суммарный вес начисления")]
		AddedCostWeightSummary = 142,
		[Description("Сумма начисления")]
		AddedCostSum = 143,
		[Description("Способ начисления")]
		AddedCostChargeMethod = 144,
		[Description("Ставка начисления")]
		AddedCostAccrualRate = 145,
		[Description("Значение ставки начисления")]
		AddedCostAccrualRateValue = 146,
		/// <summary>
		/// Customs cost (147 to 150) and turnover tax (151 to 155) each have amount, rate and rate
		/// value members; legal costs (156 to 159) stop at the rate.
		/// </summary>
		[Description("Таможенная стоимость в USD")]
		CustomsCostUSD = 147,
		[Description("Сумма таможенной стоимости")]
		CustomsCostAmount = 148,
		[Description("Ставка таможенной стоимости")]
		CustomsCostRate = 149,
		[Description("Значение ставки таможенной стоимости")]
		CustomsCostRateValue = 150,
		[Description("Налог с оборота")]
		CustomsCostTurnoverTax = 151,
		[Description("Налог с оборота в USD")]
		CustomsCostTurnoverTaxUSD = 152,
		[Description("Сумма налога с оборота")]
		CustomsCostTurnoverTaxAmount = 153,
		[Description("Ставка налога с оборота")]
		CustomsCostTurnoverTaxRate = 154,
		[Description("Значение ставки налога с оборота")]
		CustomsCostTurnoverTaxRateValue = 155,
		[Description("Юридические расходы")]
		CustomsCostLegalCost = 156,
		[Description("Юридические расходы в USD")]
		CustomsCostLegalCostUSD = 157,
		[Description("Сумма юридических расходов")]
		CustomsCostLegalCostAmount = 158,
		[Description("Ставка юридических расходов")]
		CustomsCostLegalCostRate = 159,
		/// <summary>
		/// Payer and payment rates, their exchange rates and the rate date take 160 to 164.
		/// </summary>
		[Description("Курс плательщика")]
		PayerCource = 160,
		[Description("Курс платежа")]
		PaymentCource = 161,
		[Description("Обменный курс плательщика")]
		PayerExchangeRate = 162,
		[Description("Обменный курс платежа")]
		PaymentExchangeRate = 163,
		[Description("Дата курса")]
		CourceDate = 164,
		/// <summary>
		/// Costs to Costs9 (165 to 174) mirror AdditionalExpenses and AdditionalExpenses1 to 9 for
		/// the import; Costs9 at 174 is the highest value in the type.
		/// </summary>
		[Description("Дополнительные расходы (импорт)")]
		Costs = 165,
		[Description("Дополнительные расходы 1 (импорт)")]
		Costs1 = 166,
		[Description("Дополнительные расходы 2 (импорт)")]
		Costs2 = 167,
		[Description("Дополнительные расходы 3 (импорт)")]
		Costs3 = 168,
		[Description("Дополнительные расходы 4 (импорт)")]
		Costs4 = 169,
		[Description("Дополнительные расходы 5 (импорт)")]
		Costs5 = 170,
		[Description("Дополнительные расходы 6 (импорт)")]
		Costs6 = 171,
		[Description("Дополнительные расходы 7 (импорт)")]
		Costs7 = 172,
		[Description("Дополнительные расходы 8 (импорт)")]
		Costs8 = 173,
		[Description("Дополнительные расходы 9 (импорт)")]
		Costs9 = 174
	}
}
