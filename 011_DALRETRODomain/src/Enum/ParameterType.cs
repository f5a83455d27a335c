using System.ComponentModel;

// ReSharper disable InconsistentNaming
namespace DALRETRO.Domain.Enum
{

    /// <summary>
    /// Перечень параметров
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// Нет значения
        /// </summary>
        None,
        /// <summary>
        /// Наименование товара
        /// </summary>
        [Description("Наименование товара")]
        Name,
        /// <summary>
        /// Код ТНВЭД
        /// </summary>
        [Description("Код ТНВЭД")]
        TnvedCode,
        /// <summary>
        /// Доп. код ТНВЭД
        /// </summary>
        [Description("Доп. код ТНВЭД")]
        DopCode,
        /// <summary>
        /// Признак группировки товаров
        /// </summary>
        [Description("Признак группировки товаров")]
        GroupAttr,
        /// <summary>
        /// Страна происхождения товара
        /// </summary>
        [Description("Страна происхождения товара")]
        OriginCountry,
        /// <summary>
        /// Фактурная стоимость
        /// </summary>
        [Description("Фактурная стоимость")]
        InvoiceCost,
        /// <summary>
        /// Валюта стоимости
        /// </summary>
        [Description("Валюта стоимости")]
        InvoiceCostCurrency,
        /// <summary>
        /// Количество товара
        /// </summary>
        [Description("Количество товара")]
        QtyTransp,
        /// <summary>
        /// Единица измерения количества товара
        /// </summary>
        [Description("Единица измерения количества товара")]
        QtyTranspUnit,
        /// <summary>
        /// Вес нетто
        /// </summary>
        [Description("Вес нетто")]
        Netto,
        /// <summary>
        /// вес нетто без учета всех видов упаковки
        /// </summary>
        [Description("вес нетто без учета всех видов упаковки")]
        NettoWp,
        /// <summary>
        /// Вес брутто
        /// </summary>
        [Description("Вес брутто")]
        Brutto,
        /// <summary>
        /// Признак наличие упаковки
        /// </summary>
        [Description("Признак наличие упаковки")]
        IsPacking,
        /// <summary>
        /// Код вида груза
        /// </summary>
        [Description("Код вида груза")]
        CodePack,
        /// <summary>
        /// Количество мест
        /// </summary>
        [Description("Количество мест")]
        PackCount,
        /// <summary>
        /// Количество частично занятых мест
        /// </summary>
        [Description("Количество частично занятых мест")]
        PackCountPart,
        /// <summary>
        /// Вид упаковки
        /// </summary>
        [Description("Вид упаковки")]
        PackingView,
        /// <summary>
        /// Количество индивид. упаковки
        /// </summary>
        [Description("Количество индивид. упаковки")]
        IndivPackCount,
        /// <summary>
        /// Вид индивидуальной упаковки
        /// </summary>
        [Description("Вид индивидуальной упаковки")]
        IndivPack,
        /// <summary>
        /// Преференция сбора
        /// </summary>
        [Description("Преференция сбора")]
        PrefSbor,
        /// <summary>
        /// Преференция пошлины
        /// </summary>
        [Description("Преференция пошлины")]
        PrefDuty,
        /// <summary>
        /// Преференция акциза
        /// </summary>
        [Description("Преференция акциза")]
        PrefExcise,
        /// <summary>
        /// Преференция НДС 
        /// </summary>
        [Description("Преференция НДС ")]
        PrefNds,
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Description("Идентификатор")]
        Article,
        /// <summary>
        /// Производитель
        /// </summary>
        [Description("Производитель")]
        Manufacturer,
        /// <summary>
        /// Поставщик
        /// </summary>
        [Description("Поставщик")]
        Supplier,
        /// <summary>
        /// Марка товара
        /// </summary>
        [Description("Марка товара")]
        ProductBrand,
        /// <summary>
        /// Модель товара
        /// </summary>
        [Description("Модель товара")]
        ProductModel,
        /// <summary>
        /// Серийные номера
        /// </summary>
        [Description("Серийные номера")]
        SerialNum,
        /// <summary>
        /// Товарный знак
        /// </summary>
        [Description("Товарный знак")]
        Trademark,
        /// <summary>
        /// Размеры
        /// </summary>
        [Description("Размеры")]
        Dimension,
        /// <summary>
        /// Дата выпуска
        /// </summary>
        [Description("Дата выпуска")]
        ReleaseDate,
        /// <summary>
        /// ГОСТ
        /// </summary>
        [Description("ГОСТ")]
        Gost,
        /// <summary>
        /// Сорт
        /// </summary>
        [Description("Сорт")]
        Grade,
        /// <summary>
        /// Наименование сортимента для 4403
        /// </summary>
        [Description("Наименование сортимента для 4403")]
        Grades4403,
        /// <summary>
        /// Порода древесины
        /// </summary>
        [Description("Порода древесины")]
        KindOfWood,
        /// <summary>
        /// Марка автомобиля
        /// </summary>
        [Description("Марка автомобиля")]
        AutoBrand,
        /// <summary>
        /// Модель автомобиля
        /// </summary>
        [Description("Модель автомобиля")]
        AutoModel,
        /// <summary>
        /// Дата производства (год выпуска)
        /// </summary>
        [Description("Дата производства (год выпуска)")]
        YearOfConstruct,
        /// <summary>
        /// Объем двигателя
        /// </summary>
        [Description("Объем двигателя")]
        EngineVolume,
        /// <summary>
        /// VIN код
        /// </summary>
        [Description("VIN код")]
        VinCode,
        /// <summary>
        /// Номер кузова
        /// </summary>
        [Description("Номер кузова")]
        BodyNumber,
        /// <summary>
        /// Номер двигателя
        /// </summary>
        [Description("Номер двигателя")]
        EngineNumber,
        /// <summary>
        /// Номер шасси
        /// </summary>
        [Description("Номер шасси")]
        ChassisNumber,
        /// <summary>
        /// Номер кабины
        /// </summary>
        [Description("Номер кабины")]
        CabinNumber,
        /// <summary>
        /// Тип топлива
        /// </summary>
        [Description("Тип топлива")]
        EnergyType,
        /// <summary>
        /// Мощность
        /// </summary>
        [Description("Мощность")]
        EnergyValue,
        /// <summary>
        /// Единица измерения мощности (ЛС/КВТ)
        /// </summary>
        [Description("Единица измерения мощности (ЛС/КВТ)")]
        EnergyEdIzm,
        /// <summary>
        /// Пробег
        /// </summary>
        [Description("Пробег")]
        Mileage,
        /// <summary>
        /// Цена за ед.
        /// </summary>
        [Description("Цена за ед.")]
        Cost,
        /// <summary>
        /// Номер товара
        /// </summary>
        [Description("Номер товара")]
        Position,
        /// <summary>
        /// Пользовательское поле
        /// </summary>
        [Description("Пользовательское поле")]
        UserField,
        /// <summary>
        /// Марка, модель автомобиля
        /// </summary>
        [Description("Марка, модель автомобиля")]
        ModelAutomobile,
        /// <summary>
        /// Артикул
        /// </summary>
        [Description("Артикул")]
        ArticleDT,
        /// <summary>
        /// Количество физического объема 1
        /// </summary>
        [Description("Количество физического объема 1")]
        PhysicalQty1,
        /// <summary>
        /// Единица измерения физического объема 1
        /// </summary>
        [Description("Единица измерения физического объема 1")]
        PhysicalQtyUnit1,
        /// <summary>
        /// Количество физического объема 2
        /// </summary>
        [Description("Количество физического объема 2")]
        PhysicalQty2,
        /// <summary>
        /// Единица измерения физического объема 2
        /// </summary>
        [Description("Единица измерения физического объема 2")]
        PhysicalQtyUnit2,
        /// <summary>
        /// МНР
        /// </summary>
        [Description("МНР")]
        MNR,
        /// <summary>
        /// Код документа
        /// </summary>
        [Description("Код документа"), PresentedDocumentParameter]
        PresentedDocumentCode,
        /// <summary>
        /// Наименование документа
        /// </summary>
        [Description("Наименование документа"), PresentedDocumentParameter]
        PresentedDocumentName,
        /// <summary>
        /// Номер документа
        /// </summary>
        [Description("Номер документа"), PresentedDocumentParameter]
        PresentedDocumentNumber,
        /// <summary>
        /// Дата "ОТ"
        /// </summary>
        [Description("Дата \"ОТ\""), PresentedDocumentParameter]
        PresentedDocumentDate,
        /// <summary>
        /// Дата "C"
        /// </summary>
        [Description("Дата \"C\""), PresentedDocumentParameter]
        PresentedDocumentStartDate,
        /// <summary>
        /// Дата "ДО"
        /// </summary>
        [Description("Дата \"ДО\""), PresentedDocumentParameter]
        PresentedDocumentStopDate,
        /// <summary>
        /// Примечание
        /// </summary>
        [Description("Примечание"), PresentedDocumentParameter]
        PresentedDocumentComment,
        /// <summary>
        /// НС
        /// </summary>
        [Description("НС")]
        NomenclatureStatus,
        /// <summary>
        /// Признак ограничений
        /// </summary>
        [Description("Признак ограничений")]
        RestrictionSign,
        /// <summary>
        /// 13а Вознаграждение посреднику, брокеру
        /// </summary>
        [Description("13а Вознаграждение посреднику, брокеру")]
        G13a,
        /// <summary>
        /// 13б Тара и упаковка
        /// </summary>
        [Description("13б Тара и упаковка")]
        G13b,
        /// <summary>
        /// 14а Сырье, материалы, детали, полуфабрикаты
        /// </summary>
        [Description("14а Сырье, материалы, детали, полуфабрикаты")]
        G14a,
        /// <summary>
        /// 14б Инструменты, штампы, формы
        /// </summary>
        [Description("14б Инструменты, штампы, формы")]
        G14b,
        /// <summary>
        /// 14в Материалы
        /// </summary>
        [Description("14в Материалы")]
        G14v,
        /// <summary>
        /// 14г Проектирование, разработка, инженерная работа
        /// </summary>
        [Description("14г Проектирование, разработка, инженерная работа")]
        G14g,
        /// <summary>
        /// 15 Использование объектов интеллектуальной собственности
        /// </summary>
        [Description("15 Использование объектов интеллектуальной собственности")]
        G15,
        /// <summary>
        /// 16 Часть дохода подлежащая возврату
        /// </summary>
        [Description("16 Часть дохода подлежащая возврату")]
        G16,
        /// <summary>
        /// 17 Расходы по транспортировке
        /// </summary>
        [Description("17 Расходы по транспортировке")]
        G17,
        /// <summary>
        /// 18 Расходы по погрузке
        /// </summary>
        [Description("18 Расходы по погрузке")]
        G18,
        /// <summary>
        /// 19 Расходы на страхование
        /// </summary>
        [Description("19 Расходы на страхование")]
        G19,
        /// <summary>
        /// 21 Расходы на строительство, монтаж после ввоза
        /// </summary>
        [Description("21 Расходы на строительство, монтаж после ввоза")]
        G21,
        /// <summary>
        /// 22 Расходы по транспортировке после ввоза
        /// </summary>
        [Description("22 Расходы по транспортировке после ввоза")]
        G22,
        /// <summary>
        /// 23 Пошлины, налоги и сборы после ввоза
        /// </summary>
        [Description("23 Пошлины, налоги и сборы после ввоза")]
        G23,
        /// <summary>
        /// Номер инвойса
        /// </summary>
        [Description("Номер инвойса")]
        InvoiceNumber,
        /// <summary>
        /// Дата инвойса
        /// </summary>
        [Description("Дата инвойса")]
        InvoiceDate,
        /// <summary>
        /// Сведения о поддонах и паллетах (количество)
        /// </summary>
        [Description("Сведения о поддонах и паллетах (количество)")]
        PalleteQuantity,
        /// <summary>
        /// Сведения о поддонах и паллетах (вид упаковки)
        /// </summary>
        [Description("Сведения о поддонах и паллетах (вид упаковки)")]
        PalletePack,
        /// <summary>
        /// Сведения о поддонах и паллетах (описание)
        /// </summary>
        [Description("Сведения о поддонах и паллетах (описание)")]
        PalleteDescription,
        /// <summary>
        /// Старый Идентификатор
        /// </summary>
        [Description("Старый Идентификатор")]
        OldIdentifier,
        /// <summary>
        /// Интеллектуальная собственность
        /// </summary>
        [Description("Интеллектуальная собственность")]
        IntellectPropertySign,
        /// <summary>
        /// Описание мест
        /// </summary>
        [Description("Описание мест")]
        PackDescription,
        /// <summary>
        /// Признак происхождения
        /// </summary>
        [Description("Признак происхождения")]
        TariffRateAttribute,
        /// <summary>
        /// Сделано в Казахстане
        /// </summary>
        [Description("Сделано в Казахстане")]
        MadeInKaz,
        /// <summary>
        /// Наименование и код марки в оригинале
        /// </summary>
        [Description("Наименование и код марки в оригинале")]
        TransportMark,
        /// <summary>
        /// Рег. № ОИС
        /// </summary>
        [Description("Рег. № ОИС")]
        RegNoOIS,
        /// <summary>
        /// Стоимость транспортного средства
        /// </summary>
        [Description("Стоимость транспортного средства")]
        CarCost,
        /// <summary>
        /// Дополнительные расходы 1
        /// </summary>
        [Description("Дополнительные расходы 1")]
        AddExpenses1,
        /// <summary>
        /// Дополнительные расходы 2
        /// </summary>
        [Description("Дополнительные расходы 2")]
        AddExpenses2,
        /// <summary>
        /// Дополнительные расходы 3
        /// </summary>
        [Description("Дополнительные расходы 3")]
        AddExpenses3,
        /// <summary>
        /// Дополнительные расходы 4
        /// </summary>
        [Description("Дополнительные расходы 4")]
        AddExpenses4,
        /// <summary>
        /// Дополнительные расходы 5
        /// </summary>
        [Description("Дополнительные расходы 5")]
        AddExpenses5,
        /// <summary>
        /// Дополнительные расходы 6
        /// </summary>
        [Description("Дополнительные расходы 6")]
        AddExpenses6,
        /// <summary>
        /// Дополнительные расходы 7
        /// </summary>
        [Description("Дополнительные расходы 7")]
        AddExpenses7,
        /// <summary>
        /// Дополнительные расходы 8
        /// </summary>
        [Description("Дополнительные расходы 8")]
        AddExpenses8,
        /// <summary>
        /// Дополнительные расходы 9
        /// </summary>
        [Description("Дополнительные расходы 9")]
        AddExpenses9,
        /// <summary>
        /// Дополнительные расходы 10
        /// </summary>
        [Description("Дополнительные расходы 10")]
        AddExpenses10,
        /// <summary>
        /// Дополнительные расходы *
        /// </summary>
        [Description("Дополнительные расходы *")]
        AddExpensesAll,
        /// <summary>
        /// Номер товара
        /// </summary>
        [Description("Номер товара")]
        DTGoodsNumeric,
        /// <summary>
        /// Номер товара в списке
        /// </summary>
        [Description("Номер товара в списке")]
        DTListNumeric,
        /// <summary>
        /// Идентификационный номер
        /// </summary>
        [Description("Идентификационный номер")]
        IdentifierG31,
        /// <summary>
        /// Таможенная стоимость
        /// </summary>
        [Description("Таможенная стоимость")]
        CustomsCost,
        /// <summary>
        /// Договор
        /// </summary>
        [Description("Договор")]
        G44ContractName,
        /// <summary>
        /// Дата договора
        /// </summary>
        [Description("Дата договора")]
        G44ContractDate,
        /// <summary>
        /// № инвойса/проформы
        /// </summary>
        [Description("№ инвойса/проформы")]
        G44InvoiceName,
        /// <summary>
        /// Дата инвойса/проформы
        /// </summary>
        [Description("Дата инвойса/проформы")]
        G44InvoiceDate,
        /// <summary>
        /// Таможенный сбор
        /// </summary>
        [Description("Таможенный сбор")]
        Sbor,
        /// <summary>
        /// Тип товара
        /// </summary>
        [Description("Тип товара")]
        ProductType,
        /// <summary>
        /// Тип товара
        /// </summary>
        [Description("Тип товара")]
        ProductTypeName,
        /// <summary>
        /// Поставщик
        /// </summary>
        [Description("Поставщик")]
        Contractor,
        /// <summary>
        /// Количество для списания
        /// </summary>
        [Description("Количество для списания")]
        QtyWriteOff,
        /// <summary>
        /// Номер ДТ по приходу
        /// </summary>
        [Description("Номер ДТ по приходу")]
        ReceiptNumDT,
        /// <summary>
        /// Общ. цена по инвойсу
        /// </summary>
        [Description("Общ. цена по инвойсу")]
        TotalInvoicePrice,
        /// <summary>
        /// Общ. тамож. стоим. по приходу
        /// </summary>
        [Description("Общ. тамож. стоим. по приходу")]
        ReceiptTotalCustomsCost,
        /// <summary>
        /// Курс
        /// </summary>
        [Description("Курс")]
        CurrencyRate,
        /// <summary>
        /// Цена для списания
        /// </summary>
        [Description("Цена для списания")]
        PriceWriteOff,
        /// <summary>
        /// Тамож. стоим. для списания
        /// </summary>
        [Description("Тамож. стоим. для списания")]
        CustomsCostWriteOff,
        /// <summary>
        /// Общ. вес брутто по приходу
        /// </summary>
        [Description("Общ. вес брутто по приходу")]
        ReceiptTotalBrutto,
        /// <summary>
        /// Общ. вес нетто по приходу
        /// </summary>
        [Description("Общ. вес нетто по приходу")]
        ReceiptTotalNetto,
        /// <summary>
        /// Вес нетто для списания
        /// </summary>
        [Description("Вес нетто для списания")]
        WeightWriteOff,
        /// <summary>
        /// № ПТ
        /// </summary>
        [Description("№ ПТ")]
        NumPT,
        /// <summary>
        /// Остаток после списания
        /// </summary>
        [Description("Остаток после списания")]
        RemainTotalQty,
        /// <summary>
        /// Остаток по идентификатору
        /// </summary>
        [Description("Остаток по идентификатору")]
        RemainDetailQty,
        /// <summary>
        /// Дата ПТ
        /// </summary>
        [Description("Дата ПТ")]
        DatePT,
        /// <summary>
        /// Код МНР
        /// </summary>
        [Description("Код МНР")]
        MnrAstana,
        /// <summary>
        /// Вес брутто для списания
        /// </summary>
        [Description("Вес брутто для списания")]
        BruttoWriteOff,
        /// <summary>
        /// Ставка пошлины
        /// </summary>
        [Description("Ставка пошлины")]
        DutyRate,
        /// <summary>
        /// Имп. пошлина
        /// </summary>
        [Description("Имп. пошлина")]
        DutySum,
        /// <summary>
        /// Ставка антидемпинговой пошлины
        /// </summary>
        [Description("Ставка антидемпинговой пошлины")]
        AntidempingRate,
        /// <summary>
        /// Антидемпинговая пошлина
        /// </summary>
        [Description("Антидемпинговая пошлина")]
        AntidempingSum,
        /// <summary>
        /// Ставка НДС
        /// </summary>
        [Description("Ставка НДС")]
        NDSRate,
        /// <summary>
        /// НДС
        /// </summary>
        [Description("НДС")]
        NDSSum,
        /// <summary>
        /// Процедура
        /// </summary>
        [Description("Процедура")]
        Procedure,
        /// <summary>
        /// № договора, дата
        /// </summary>
        [Description("№ договора, дата")]
        NumDogovor,
        /// <summary>
        /// Код документа 1
        /// </summary>
        [Description("Код документа 1")]
        DocumentCode1,
        /// <summary>
        /// Номер документа 1
        /// </summary>
        [Description("Номер документа 1")]
        DocumentNumber1,
        /// <summary>
        /// Дата документа 1
        /// </summary>
        [Description("Дата документа 1")]
        DocumentDate1,
        /// <summary>
        /// Дата оконч. действия 1
        /// </summary>
        [Description("Дата оконч. действия 1")]
        DocumentStopDate1,
        /// <summary>
        /// Дата предоставл. документа 1
        /// </summary>
        [Description("Дата предоставл. документа 1")]
        DocumentPresentingDate1,
        /// <summary>
        /// Код документа 2
        /// </summary>
        [Description("Код документа 2")]
        DocumentCode2,
        /// <summary>
        /// Номер документа 2
        /// </summary>
        [Description("Номер документа 2")]
        DocumentNumber2,
        /// <summary>
        /// Дата документа 2
        /// </summary>
        [Description("Дата документа 2")]
        DocumentDate2,
        /// <summary>
        /// Дата оконч. действия 2
        /// </summary>
        [Description("Дата оконч. действия 2")]
        DocumentStopDate2,
        /// <summary>
        /// Дата предоставл. документа 2
        /// </summary>
        [Description("Дата предоставл. документа 2")]
        DocumentPresentingDate2,
        /// <summary>
        /// Код документа 3
        /// </summary>
        [Description("Код документа 3")]
        DocumentCode3,
        /// <summary>
        /// Номер документа 3
        /// </summary>
        [Description("Номер документа 3")]
        DocumentNumber3,
        /// <summary>
        /// Дата документа 3
        /// </summary>
        [Description("Дата документа 3")]
        DocumentDate3,
        /// <summary>
        /// Дата оконч. действия 3
        /// </summary>
        [Description("Дата оконч. действия 3")]
        DocumentStopDate3,
        /// <summary>
        /// Дата предоставл. документа 3
        /// </summary>
        [Description("Дата предоставл. документа 3")]
        DocumentPresentingDate3,
        /// <summary>
        /// Брак
        /// </summary>
        [Description("Брак")]
        QtyDefect,
        /// <summary>
        /// гр.40 (№ ДТ)
        /// </summary>
        [Description("гр.40 (№ ДТ)")]
        G40NumDT,
        /// <summary>
        /// гр.40 (№ товара)
        /// </summary>
        [Description("гр.40 (№ товара)")]
        G40NumProduct,
        /// <summary>
        /// гр.40 (масса нетто для списания)
        /// </summary>
        [Description("гр.40 (масса нетто для списания)")]
        G40NettoWriteOff,
        /// <summary>
        /// гр.40 (масса нетто)
        /// </summary>
        [Description("гр.40 (масса нетто)")]
        G40Netto,
        /// <summary>
        /// гр.40 (количество)
        /// </summary>
        [Description("гр.40 (количество)")]
        G40Qty,
        /// <summary>
        /// гр.40 (ед. изм.)
        /// </summary>
        [Description("гр.40 (ед. изм.)")]
        G40Unit,
        /// <summary>
        /// гр.40 (Страна таможни)
        /// </summary>
        [Description("гр.40 (Страна таможни)")]
        G40Country,
        /// <summary>
        /// гр.40 (Код ТНВЭД)
        /// </summary>
        [Description("гр.40 (Код ТНВЭД)")]
        G40Tnved,
        /// <summary>
        /// Дата нач. действия 1
        /// </summary>
        [Description("Дата нач. действия 1")]
        DocumentStartDate1,
        /// <summary>
        /// Дата нач. действия 2
        /// </summary>
        [Description("Дата нач. действия 2")]
        DocumentStartDate2,
        /// <summary>
        /// Дата нач. действия 3
        /// </summary>
        [Description("Дата нач. действия 3")]
        DocumentStartDate3,
        /// <summary>
        /// Код документа 4
        /// </summary>
        [Description("Код документа 4")]
        DocumentCode4,
        /// <summary>
        /// Номер документа 4
        /// </summary>
        [Description("Номер документа 4")]
        DocumentNumber4,
        /// <summary>
        /// Дата документа 4
        /// </summary>
        [Description("Дата документа 4")]
        DocumentDate4,
        /// <summary>
        /// Дата нач. действия 4
        /// </summary>
        [Description("Дата нач. действия 4")]
        DocumentStartDate4,
        /// <summary>
        /// Дата оконч. действия 4
        /// </summary>
        [Description("Дата оконч. действия 4")]
        DocumentStopDate4,
        /// <summary>
        /// Дата предоставл. документа 4
        /// </summary>
        [Description("Дата предоставл. документа 4")]
        DocumentPresentingDate4,
        /// <summary>
        /// Код документа 5
        /// </summary>
        [Description("Код документа 5")]
        DocumentCode5,
        /// <summary>
        /// Номер документа 5
        /// </summary>
        [Description("Номер документа 5")]
        DocumentNumber5,
        /// <summary>
        /// Дата документа 5
        /// </summary>
        [Description("Дата документа 5")]
        DocumentDate5,
        /// <summary>
        /// Дата нач. действия 5
        /// </summary>
        [Description("Дата нач. действия 5")]
        DocumentStartDate5,
        /// <summary>
        /// Дата оконч. действия 5
        /// </summary>
        [Description("Дата оконч. действия 5")]
        DocumentStopDate5,
        /// <summary>
        /// Дата предоставл. документа 5
        /// </summary>
        [Description("Дата предоставл. документа 5")]
        DocumentPresentingDate5,
        /// <summary>
        /// Код документа 6
        /// </summary>
        [Description("Код документа 6")]
        DocumentCode6,
        /// <summary>
        /// Номер документа 6
        /// </summary>
        [Description("Номер документа 6")]
        DocumentNumber6,
        /// <summary>
        /// Дата документа 6
        /// </summary>
        [Description("Дата документа 6")]
        DocumentDate6,
        /// <summary>
        /// Дата нач. действия 6
        /// </summary>
        [Description("Дата нач. действия 6")]
        DocumentStartDate6,
        /// <summary>
        /// Дата оконч. действия 6
        /// </summary>
        [Description("Дата оконч. действия 6")]
        DocumentStopDate6,
        /// <summary>
        /// Дата предоставл. документа 6
        /// </summary>
        [Description("Дата предоставл. документа 6")]
        DocumentPresentingDate6,
        /// <summary>
        /// Процедура
        /// </summary>
        [Description("Процедура")]
        FSProcedure,
        /// <summary>
        /// Номер ДТ
        /// </summary>
        [Description("Номер ДТ")]
        FSNumDT,
        /// <summary>
        /// Дата ДТ
        /// </summary>
        [Description("Дата ДТ")]
        FSDateDT,
        /// <summary>
        /// № товара ДТ
        /// </summary>
        [Description("№ товара ДТ")]
        FSGoodyNum,
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Description("Идентификатор")]
        FSIdentifier,
        /// <summary>
        /// Норма списания
        /// </summary>
        [Description("Норма списания")]
        RateWriteOff,
        /// <summary>
        /// Оборудование
        /// </summary>
        [Description("Оборудование")]
        IsEquipment,
        /// <summary>
        /// Количество в остатке
        /// </summary>
        [Description("Количество в остатке")]
        QtyRemainder,
        /// <summary>
        /// Количество после списания
        /// </summary>
        [Description("Количество после списания")]
        QtyAfterWriteOff,
        /// <summary>
        /// Вес нетто в остатке
        /// </summary>
        [Description("Вес нетто в остатке")]
        NettoRemainder,
        /// <summary>
        /// Вес нетто после списания
        /// </summary>
        [Description("Вес нетто после списания")]
        NettoAfterWriteOff,
        /// <summary>
        /// Тамож. стоим. в остатке
        /// </summary>
        [Description("Тамож. стоим. в остатке")]
        CustomsCostRemainder,
        /// <summary>
        /// Тамож. стоим. после списания
        /// </summary>
        [Description("Тамож. стоим. после списания")]
        CustomsCostAfterWriteOff,
        /// <summary>
        /// Вес нетто по предшествующей ДТ
        /// </summary>
        [Description("Вес нетто по предшествующей ДТ")]
        NettoPrevDT,
        /// <summary>
        /// Тамож. стоим. по предшествующей ДТ
        /// </summary>
        [Description("Тамож. стоим. по предшествующей ДТ")]
        CustomsCostPrevDT,
        /// <summary>
        /// Дата списания
        /// </summary>
        [Description("Дата списания")]
        FSDateWriteOff,
        /// <summary>
        /// Код документа 7
        /// </summary>
        [Description("Код документа 7")]
        DocumentCode7,
        /// <summary>
        /// Номер документа 7
        /// </summary>
        [Description("Номер документа 7")]
        DocumentNumber7,
        /// <summary>
        /// Дата документа 7
        /// </summary>
        [Description("Дата документа 7")]
        DocumentDate7,
        /// <summary>
        /// Дата нач. действия 7
        /// </summary>
        [Description("Дата нач. действия 7")]
        DocumentStartDate7,
        /// <summary>
        /// Дата оконч. действия 7
        /// </summary>
        [Description("Дата оконч. действия 7")]
        DocumentStopDate7,
        /// <summary>
        /// Дата предоставл. документа 7
        /// </summary>
        [Description("Дата предоставл. документа 7")]
        DocumentPresentingDate7,
        /// <summary>
        /// Код документа 8
        /// </summary>
        [Description("Код документа 8")]
        DocumentCode8,
        /// <summary>
        /// Номер документа 8
        /// </summary>
        [Description("Номер документа 8")]
        DocumentNumber8,
        /// <summary>
        /// Дата документа 8
        /// </summary>
        [Description("Дата документа 8")]
        DocumentDate8,
        /// <summary>
        /// Дата нач. действия 8
        /// </summary>
        [Description("Дата нач. действия 8")]
        DocumentStartDate8,
        /// <summary>
        /// Дата оконч. действия 8
        /// </summary>
        [Description("Дата оконч. действия 8")]
        DocumentStopDate8,
        /// <summary>
        /// Дата предоставл. документа 8
        /// </summary>
        [Description("Дата предоставл. документа 8")]
        DocumentPresentingDate8,
        /// <summary>
        /// Код документа 9
        /// </summary>
        [Description("Код документа 9")]
        DocumentCode9,
        /// <summary>
        /// Номер документа 9
        /// </summary>
        [Description("Номер документа 9")]
        DocumentNumber9,
        /// <summary>
        /// Дата документа 9
        /// </summary>
        [Description("Дата документа 9")]
        DocumentDate9,
        /// <summary>
        /// Дата нач. действия 9
        /// </summary>
        [Description("Дата нач. действия 9")]
        DocumentStartDate9,
        /// <summary>
        /// Дата оконч. действия 9
        /// </summary>
        [Description("Дата оконч. действия 9")]
        DocumentStopDate9,
        /// <summary>
        /// Дата предоставл. документа 9
        /// </summary>
        [Description("Дата предоставл. документа 9")]
        DocumentPresentingDate9,
        /// <summary>
        /// Код документа 10
        /// </summary>
        [Description("Код документа 10")]
        DocumentCode10,
        /// <summary>
        /// Номер документа 10
        /// </summary>
        [Description("Номер документа 10")]
        DocumentNumber10,
        /// <summary>
        /// Дата документа 10
        /// </summary>
        [Description("Дата документа 10")]
        DocumentDate10,
        /// <summary>
        /// Дата нач. действия 10
        /// </summary>
        [Description("Дата нач. действия 10")]
        DocumentStartDate10,
        /// <summary>
        /// Дата оконч. действия 10
        /// </summary>
        [Description("Дата оконч. действия 10")]
        DocumentStopDate10,
        /// <summary>
        /// Дата предоставл. документа 10
        /// </summary>
        [Description("Дата предоставл. документа 10")]
        DocumentPresentingDate10,
        /// <summary>
        /// Порядковый номер товара
        /// </summary>
        [Description("Порядковый номер товара")]
        OrderNum,
        /// <summary>
        /// Номер предшествующей ДТ
        /// </summary>
        [Description("Номер предшествующей ДТ")]
        NumPrevDT,
        /// <summary>
        /// Процедура пр. ДТ
        /// </summary>
        [Description("Процедура пр. ДТ")]
        ProcPrevDT,
        /// <summary>
        /// Таможенный сбор по пр. ДТ
        /// </summary>
        [Description("Таможенный сбор по пр. ДТ")]
        SborPrevDT,
        /// <summary>
        /// Рассчитывать в гр.47
        /// </summary>
        [Description("Рассчитывать в гр.47")]
        CalcInG47,
        /// <summary>
        /// Вес брутто в остатке
        /// </summary>
        [Description("Вес брутто в остатке")]
        BruttoRemainder,
        /// <summary>
        /// Фактурная стоимость в остатке
        /// </summary>
        [Description("Фактурная стоимость в остатке")]
        InvoiceCostRemainder,
        /// <summary>
        /// Вес брутто после списания
        /// </summary>
        [Description("Вес брутто после списания")]
        BruttoAfterWriteOff,
        /// <summary>
        /// Факт. стоим. после списания
        /// </summary>
        [Description("Факт. стоим. после списания")]
        InvoiceCostAfterWriteOff,
        /// <summary>
        /// Номер ДТ есть в приходе
        /// </summary>
        [Description("Номер ДТ есть в приходе")]
        ReceiptNumDTExists,
        /// <summary>
        /// Идентификатор есть в приходе
        /// </summary>
        [Description("Идентификатор есть в приходе")]
        ReceiptIdentifierExists,
        /// <summary>
        /// Номер контейнера
        /// </summary>
        [Description("Номер контейнера")]
        ConteinerNumber,
        /// <summary>
        /// Краткое наименование товара
        /// </summary>
        [Description("Краткое наименование товара")]
        ShortName,
        /// <summary>
        /// Наименование товара по ДТ (ИМ-7X, ЭК-7X)
        /// </summary>
        [Description("Наименование товара по ДТ (ИМ-7X, ЭК-7X)")]
        ReceiptName,
        /// <summary>
        /// Фактурная стоимость в тенге
        /// </summary>
        [Description("Фактурная стоимость в тенге")]
        InvoiceCostNat,
        /// <summary>
        /// Ставка НДС
        /// </summary>
        [Description("Ставка НДС")]
        RateNDS,
        /// <summary>
        /// НДС
        /// </summary>
        [Description("НДС")]
        PaymentNDS,
        /// <summary>
        /// Основные средства
        /// </summary>
        [Description("Основные средства")]
        OS,
        /// <summary>
        /// Себестоимость
        /// </summary>
        [Description("Себестоимость")]
        CostPriceWithNDS,
        /// <summary>
        /// Себестоимость без НДС
        /// </summary>
        [Description("Себестоимость без НДС")]
        CostPriceWithoutNDS,
        /// <summary>
        /// Индивидуальный отправитель
        /// </summary>
        [Description("Индивидуальный отправитель")]
        Consignor,
        /// <summary>
        /// Индивидуальный получатель
        /// </summary>
        [Description("Индивидуальный получатель")]
        Consignee,
        /// <summary>
        /// Область (ИО)
        /// </summary>
        [Description("Область (ИО)")]
        ConsignorRegion,
        /// <summary>
        /// Город (ИО)
        /// </summary>
        [Description("Город (ИО)")]
        ConsignorCity,
        /// <summary>
        /// Адрес (ИО)
        /// </summary>
        [Description("Адрес (ИО)")]
        ConsignorStreetHouse,
        /// <summary>
        /// Страна (ИП)
        /// </summary>
        [Description("Страна (ИП)")]
        ConsigneeCountry,
        /// <summary>
        /// Область (ИП)
        /// </summary>
        [Description("Область (ИП)")]
        ConsigneeRegion,
        /// <summary>
        /// Город (ИП)
        /// </summary>
        [Description("Город (ИП)")]
        ConsigneeCity,
        /// <summary>
        /// Адрес (ИП)
        /// </summary>
        [Description("Адрес (ИП)")]
        ConsigneeStreetHouse,
        /// <summary>
        /// Количество контейнеров
        /// </summary>
        [Description("Количество контейнеров")]
        ContainerQuantity,
        /// <summary>
        /// Тип контейнера
        /// </summary>
        [Description("Тип контейнера")]
        ContainerType,
        /// <summary>
        /// Номера контейнеров
        /// </summary>
        [Description("Номера контейнеров")]
        ContainerNumber,
        /// <summary>
        /// Часть контейнера
        /// </summary>
        [Description("Часть контейнера")]
        ContainerFullIndicator,
        /// <summary>
        /// Коды маркировки
        /// </summary>
        [Description("Коды маркировки")]
        MarkingCodes,
        /// <summary>
        /// GTIN
        /// </summary>
        [Description("GTIN")]
        Gtin,
        /// <summary>
        /// NTIN
        /// </summary>
        [Description("NTIN")]
        Ntin,
        /// <summary>
        /// Списание по заявлению
        /// </summary>
        [Description("Списание по заявлению")]
        FSNumStatement,
        /// <summary>
        /// Характеристика товаров
        /// </summary>
        [Description("Характеристика товаров")]
        GoodyName,
        /// <summary>
        /// Номер удостоверения
        /// </summary>
        [Description("Номер удостоверения")]
        CarIdNumber,
        /// <summary>
        /// Срок хранения
        /// </summary>
        [Description("Срок хранения")]
        CSLimitDate,
        /// <summary>
        /// Стоимость переработки
        /// </summary>
        [Description("Стоимость переработки")]
        ProcessingProductsCost,
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Description("Идентификатор")]
        EnsTruIdentifier,
        /// <summary>
        /// Наименование по ЕНС ТРУ
        /// </summary>
        [Description("Наименование по ЕНС ТРУ")]
        EnsTruName,
        /// <summary>
        /// Описание по ЕНС ТРУ
        /// </summary>
        [Description("Описание по ЕНС ТРУ")]
        EnsTruComment,
        /// <summary>
        /// Серия
        /// </summary>
        [Description("Серия")]
        ExciseSeries,
        /// <summary>
        /// Первый номер
        /// </summary>
        [Description("Первый номер")]
        ExciseFirstNumber,
        /// <summary>
        /// Последний номер
        /// </summary>
        [Description("Последний номер")]
        ExciseLastNumber,
        /// <summary>
        /// № партии МДП
        /// </summary>
        [Description("№ партии МДП")]
        MdpPartNumber,
        /// <summary>
        /// Описание ТНВЭД 10
        /// </summary>
        [Description("Описание ТНВЭД 10")]
        TnvedTreeDescription,
        /// <summary>
        /// Кол-во по приходу
        /// </summary>
        [Description("Кол-во по приходу")]
        FSExpenseReportReceiptQty,
        /// <summary>
        /// Вес нетто по приходу
        /// </summary>
        [Description("Вес нетто по приходу")]
        FSExpenseReportReceiptNetto,
        /// <summary>
        /// Дата прихода
        /// </summary>
        [Description("Дата прихода")]
        FSExpenseReportReceiptDate,
        /// <summary>
        /// Валюта
        /// </summary>
        [Description("Валюта")]
        FormatDTKedenTransitReportCurrency,
        /// <summary>
        /// Доп. ед. измерения
        /// </summary>
        [Description("Доп. ед. измерения")]
        TnvedUnit,
        /// <summary>
        /// Количество в доп. ед. измерения
        /// </summary>
        [Description("Количество в доп. ед. измерения")]
        TnvedUnitQty,
        /// <summary>
        /// гр.40 (Код документа)
        /// </summary>
        [Description("гр.40 (Код документа)")]
        G40DocCode,
        /// <summary>
        /// ДТ/ПТ
        /// </summary>
        [Description("ДТ/ПТ")]
        ReceiptType,
        /// <summary>
        /// Код страны выдачи документа 1
        /// </summary>
        [Description("Код страны выдачи документа 1")]
        DocumentCountry1,
        /// <summary>
        /// Код страны выдачи документа 2
        /// </summary>
        [Description("Код страны выдачи документа 2")]
        DocumentCountry2,
        /// <summary>
        /// Код страны выдачи документа 3
        /// </summary>
        [Description("Код страны выдачи документа 3")]
        DocumentCountry3,
        /// <summary>
        /// Код страны выдачи документа 4
        /// </summary>
        [Description("Код страны выдачи документа 4")]
        DocumentCountry4,
        /// <summary>
        /// Код страны выдачи документа 5
        /// </summary>
        [Description("Код страны выдачи документа 5")]
        DocumentCountry5,
        /// <summary>
        /// Код страны выдачи документа 6
        /// </summary>
        [Description("Код страны выдачи документа 6")]
        DocumentCountry6,
        /// <summary>
        /// Код страны выдачи документа 7
        /// </summary>
        [Description("Код страны выдачи документа 7")]
        DocumentCountry7,
        /// <summary>
        /// Код страны выдачи документа 8
        /// </summary>
        [Description("Код страны выдачи документа 8")]
        DocumentCountry8,
        /// <summary>
        /// Код страны выдачи документа 9
        /// </summary>
        [Description("Код страны выдачи документа 9")]
        DocumentCountry9,
        /// <summary>
        /// Код страны выдачи документа 10
        /// </summary>
        [Description("Код страны выдачи документа 10")]
        DocumentCountry10,
        /// <summary>
        /// Код страны выдачи документа
        /// </summary>
        [Description("Код страны выдачи документа"), PresentedDocumentParameter]
        PresentedDocumentIssueCountry,
        /// <summary>
        /// [31.1] Код валюты
        /// </summary>
        [Description("[31.1] Код валюты")]
        CarCostCurrency,
        /// <summary>
        /// [31.1] Длина
        /// </summary>
        [Description("[31.1] Длина")]
        DimensionsLength,
        /// <summary>
        /// [31.1] Ширина
        /// </summary>
        [Description("[31.1] Ширина")]
        DimensionsWidth,
        /// <summary>
        /// [31.1] Высота
        /// </summary>
        [Description("[31.1] Высота")]
        DimensionsHeight,
        /// <summary>
        /// [31.1] Ед. измерения
        /// </summary>
        [Description("[31.1] Ед. измерения")]
        DimensionsUnit,
        /// <summary>
        /// Ед. измерения пробега
        /// </summary>
        [Description("Ед. измерения пробега")]
        MileageUnit,
        /// <summary>
        /// Грузоподъемность
        /// </summary>
        [Description("Грузоподъемность")]
        CarryingCapacity,
        /// <summary>
        /// Ед. изм. грузоподъемности
        /// </summary>
        [Description("Ед. изм. грузоподъемности")]
        CarryingCapacityUnit,
        /// <summary>
        /// [31.15] Кол-во прослеж-го товара
        /// </summary>
        [Description("[31.15] Кол-во прослеж-го товара")]
        TraceableGoodsQty,
        /// <summary>
        /// [31.15] Ед. изм. прослеж-го товара
        /// </summary>
        [Description("[31.15] Ед. изм. прослеж-го товара")]
        TraceableGoodsUnit,
        /// <summary>
        /// Вес брутто по предшествующей ДТ
        /// </summary>
        [Description("Вес брутто по предшествующей ДТ")]
        BruttoPrevDT,
        /// <summary>
        /// Код длины контейнера
        /// </summary>
        [Description("Код длины контейнера")]
        ContainerLength,
        /// <summary>
        /// Код ширины-высоты контейнера
        /// </summary>
        [Description("Код ширины-высоты контейнера")]
        ContainerHeightWidth,
        /// <summary>
        /// Коды размеров контейнера
        /// </summary>
        [Description("Коды размеров контейнера")]
        ContainerSizeCodes,
        /// <summary>
        /// Код типа контейнера
        /// </summary>
        [Description("Код типа контейнера")]
        ContainerTypeCode,
        /// <summary>
        /// Признак полноты контейнера
        /// </summary>
        [Description("Признак полноты контейнера")]
        ContainerFullIndicatorCode,
    }
}
