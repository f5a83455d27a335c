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
        // Parameters that the product editor's column lists and the import window's menus name;
        // appended with their own numbers so that the stored values above keep theirs.
        AccCustBasisDoc = 312,
        AccDocumentCode = 313,
        AccompanyingDoc = 314,
        AccountingDocument = 315,
        ActualCount = 316,
        AddedValueFormCode = 317,
        AddedValueTaxProduct = 318,
        AdditionalChargeBasis = 319,
        AdditionalChargeBasis7 = 320,
        AdditionalChargeCurrencyCode = 321,
        AdditionalChargeCurrencyCode7 = 322,
        AdditionalChargeMass = 323,
        AdditionalChargeMass7 = 324,
        AdditionalChargeTypeCode = 325,
        AdditionalChargeTypeCode7 = 326,
        AdditionalInfo = 328,
        AdditionalMass = 329,
        AdditionalQuantity = 330,
        AdditionalQuantityMeasurement = 331,
        AdditionalUnitDecCount = 332,
        AdditionalUnitId = 333,
        AdditionalUnitNeoCount = 334,
        AdditionalUnitPrimaryCount = 335,
        AdditionalUnitQuantity = 336,
        AdvancePaymentDutyAmountProduct = 343,
        AlcStrengthAfterWriteOff = 344,
        AllVAT = 345,
        AlloyWeigth = 346,
        AmountPTP = 347,
        AmountTradeFee = 348,
        Applicant = 349,
        ArrivalDeparture = 350,
        AttributeTNVED = 351,
        BC = 353,
        BasicAlloy = 364,
        BasicFine = 365,
        BasicGary = 366,
        BasicGold = 367,
        BasicIridium = 368,
        BasicPalladium = 369,
        BasicPlatina = 370,
        BasicPrecursor = 371,
        BasicRhodium = 372,
        BasicSilver = 373,
        BestBeforeDate = 374,
        BoolRestriction = 375,
        Border = 376,
        BrokerageFeeCurrencyProduct = 379,
        BuyerTitle = 384,
        CM_2ND_CODE_INTERNAL = 385,
        CM_ADDITIONAL_COSTS = 386,
        CM_AMOUNT_WITHOUT_PREFERENTIAL_DUTY = 387,
        CM_BUYER_CONTRACT_NUM = 389,
        CM_BUYER_CONTRACT_NUM_DATE = 390,
        CM_BUYER_NAME = 391,
        CM_CATALOG_ITEM_ID = 392,
        CM_CERTIFICATE_NUM = 393,
        CM_COST_INVOICE_WITH_INS = 398,
        CM_COST_WITHOUT_COSTS = 399,
        CM_CUSTOM_PROCEDURE = 402,
        CM_DATE_ARRIVAL_DOCS = 403,
        CM_DEAL_SUBTYPE = 404,
        CM_DESCRIPTION_GOODS = 405,
        CM_DT_DECLARATION_NUMBER = 409,
        CM_DT_DUTY_PAYMENT_METHOD = 410,
        CM_DT_EXCISE_PAYMENT_METHOD = 411,
        CM_DT_FEE_PAYMENT_METHOD = 413,
        CM_DT_PREFERENCE_CODE = 417,
        CM_DT_QUOTA_CODE = 420,
        CM_DT_STATISTICAL_VALUE = 421,
        CM_DT_VALUATION_METHOD = 422,
        CM_DT_VAT_PAYMENT_METHOD = 423,
        CM_EEC_TARIFF_QUOTA = 425,
        CM_EMPLOYEE_NAME = 426,
        CM_EMPLOYEE_POSITION = 427,
        CM_EXCISE = 428,
        CM_EXCISE_ADDITIONAL_QUANTITY = 429,
        CM_EXCISE_ADDITIONAL_QUANTITY_MEASURE = 430,
        CM_EXCISE_RATE = 431,
        CM_EXPORT_COUNTRY = 432,
        CM_FULL_NAME_OF_GOODS_EN = 433,
        CM_GOODS_COST = 434,
        CM_IMPORT_BATCH_ID = 435,
        CM_INSURANCE_COST = 436,
        CM_INSURANCE_COST_RUB = 437,
        CM_LICENSE_ISSUE_DATE = 440,
        CM_LICENSE_NUM = 441,
        CM_LICENSE_VALID_DATE = 442,
        CM_MARKING_ADDITIONAL_CATEGORY_CODE = 444,
        CM_MARKING_CODE_ICS_AKP = 445,
        CM_MARKING_CODE_ICS_KIZ = 446,
        CM_MARKING_CODE_UKTZED = 447,
        CM_MARKING_DATE_VERIFY_MEANS = 448,
        CM_MARKING_GROUPMARK_ID = 449,
        CM_MARKING_GROUP_1 = 450,
        CM_MARKING_GROUP_2 = 451,
        CM_MARKING_GROUP_3 = 452,
        CM_MARKING_LOCATION_ADDRESS = 453,
        CM_MARKING_LOCATION_ID = 454,
        CM_MARKING_MARK_TYPE_CODE_ID = 455,
        CM_MARKING_NAME_GOODS_OFFICIAL = 456,
        CM_MARKING_NUMBER_VERIFY_MEANS = 457,
        CM_MARKING_OFICIAL_TYPE_ID = 458,
        CM_MARKING_OFICIAL_VETSERTIFICATE_DATE = 459,
        CM_MARKING_OFICIAL_VETSERTIFICATE_NUMBER = 460,
        CM_MARKING_PACKAGE_QUANTITY = 461,
        CM_MARKING_PACKAGE_TYPE = 462,
        CM_MARKING_PRODUCTION_CAT = 463,
        CM_MARKING_REPEAT_CODE_INTERNAL = 464,
        CM_NOTE_BUYERS = 468,
        CM_ORIGIN_COUNTRY = 470,
        CM_OTHER_COST = 471,
        CM_PLACE_OF_LOADING = 474,
        CM_PREFERENTIAL_DUTY = 475,
        CM_PREVDOC_CODE = 476,
        CM_PREVDOC_DATE = 477,
        CM_PREVDOC_NUMBER = 478,
        CM_REGNUMBER = 480,
        CM_SALES_TAX = 481,
        CM_SALES_TAX_RATE = 482,
        CM_SALES_TAX_TOTAL = 483,
        CM_SECOND_TRANSACTION = 484,
        CM_SELLER_NAME = 485,
        CM_SOURCE_DOCUMENT_ID = 486,
        CM_SOURCE_FILE_NAME = 487,
        CM_SOURCE_ROW_NUMBER = 488,
        CM_SUPPLIER_CONTRACT_NUM = 489,
        CM_SUPPLIER_CONTRACT_NUM_DATE = 490,
        CM_TRANSPORT_DOC_DATE = 491,
        CM_TRANSPORT_DOC_NUM = 492,
        CM_TROFR_ACCURANCY = 493,
        CM_TROFR_AEO_ADDRESS = 494,
        CM_TROFR_AEO_COUNTRY_CODE = 495,
        CM_TROFR_AEO_INN = 496,
        CM_TROFR_AEO_NAME = 497,
        CM_TROFR_AEO_NUMBER = 498,
        CM_TROFR_AEO_OGRN = 499,
        CM_TROFR_ASSESSMENT_DATE = 500,
        CM_TROFR_BASICDOCTYPE_ID = 501,
        CM_TROFR_BASICDOC_NUMBER_DATE = 502,
        CM_TROFR_CARRIER_ADDRESS = 503,
        CM_TROFR_CARRIER_INN = 504,
        CM_TROFR_CARRIER_NAME = 505,
        CM_TROFR_CUSTOMS_OFFICE_CODE = 507,
        CM_TROFR_DEPARTURE_COUNTRY_CODE = 508,
        CM_TROFR_DESTINATION_COUNTRY_CODE = 509,
        CM_TROFR_DOCTYPE_CODE = 510,
        CM_TROFR_DOC_NUMBER_DATE = 511,
        CM_TROFR_DRIVER_FULLNAME = 512,
        CM_TROFR_GROSS_WEIGHT = 513,
        CM_TROFR_INTERNATIONAL_RELEASE_DATE = 514,
        CM_TROFR_INTERNATIONAL_RELEASE_NUMBER = 515,
        CM_TROFR_KIND = 516,
        CM_TROFR_NET_WEIGHT = 517,
        CM_TROFR_NOTE = 518,
        CM_TROFR_OWNER_FULLNAME = 519,
        CM_TROFR_PARTY_NUMBER = 520,
        CM_TROFR_PENSPECIAGREEMENT_REQUIRED = 521,
        CM_TROFR_PERMIT_DATE = 522,
        CM_TROFR_PERMIT_NUMBER = 523,
        CM_TROFR_POLICY = 524,
        CM_TROFR_PRIORITY_CODE = 525,
        CM_TROFR_RECIPIENT_ADDRESS = 526,
        CM_TROFR_RECIPIENT_INN = 527,
        CM_TROFR_RECIPIENT_NAME = 528,
        CM_TROFR_SEAL_NUMBER = 529,
        CM_TROFR_SENDER_INN = 530,
        CM_TROFR_SENDER_NAME = 531,
        CM_TROFR_SIGNER_EMAIL = 532,
        CM_TROFR_SIGNER_FULLNAME = 533,
        CM_TROFR_SIGNER_PHONE = 534,
        CM_TROFR_SIGNER_POSITION = 535,
        CM_TROFR_SIGNER_TYPE = 536,
        CM_TROFR_TRANSPORT_DOC_DATE = 537,
        CM_TROFR_TRANSPORT_DOC_NUMBER = 538,
        CM_TROFR_VEHICLE_NUMBER = 539,
        CM_TROFR_VETERINARY_CERTIFICATE = 540,
        CM_TROFR_VETERINARY_CERTIFICATE_DATE = 541,
        CM_TYPE_TRANSACTION = 542,
        CM_UNIT_PRICE_WITHOUT_COSTS = 546,
        CM_VAT_DUTY_SUM = 548,
        CM_VAT_TOTAL = 550,
        COOCode = 551,
        CSINumber = 552,
        CarriageCost = 556,
        CarrierTransportType = 557,
        CatalogCurrencyCode = 558,
        CatalogCustomsCost = 559,
        CatalogFreeInput = 560,
        CertificateDate = 561,
        CertificateNumber = 562,
        ChemicalComposition = 563,
        Classifier = 564,
        Comment = 570,
        CommercialAndCatalogName = 571,
        CommissionCostProduct = 572,
        CommissioningWithCurrencyProduct = 573,
        ConsularCostProduct = 577,
        ContainerActualWeight = 578,
        ContainerDescription = 580,
        ContainerSeal = 583,
        ContainerSize = 584,
        ContainersOwner = 585,
        ControlGrCustomsVal = 588,
        ControlGrGoodsVal = 589,
        CoordinatesMnrProdCompl = 590,
        CostInDollar = 593,
        Country = 596,
        Country2 = 597,
        CountryCode = 598,
        CountryOfOriginCode = 600,
        CpcCode = 603,
        Currency = 604,
        CurrencyContract = 607,
        CurrencyContract1 = 608,
        CurrencyContract10 = 609,
        CurrencyContract3 = 610,
        CurrencyContract4 = 611,
        CurrencyContract5 = 612,
        CurrencyContract6 = 613,
        CurrencyContract7 = 614,
        CurrencyContract8 = 615,
        CurrencyContract9 = 616,
        CurrencyContractApplication = 617,
        CurrencyDate = 618,
        CurrencyTypeTS = 621,
        CurrencyValue = 622,
        CustomsDeclaration = 626,
        CustomsDeclarationDate = 627,
        CustomsDutyRate = 628,
        CustomsDutyRatioResult = 629,
        CustomsFeesProduct = 630,
        CustomsLoadingUnload = 631,
        CustomsNumber = 632,
        CustomsOfficeCode = 633,
        CustomsOfficeName = 634,
        CustomsPayment = 635,
        CustomsPaymentBase = 636,
        CustomsPaymentBaseFT = 637,
        CustomsPaymentCod = 638,
        CustomsPaymentCount = 639,
        CustomsPaymentDate = 640,
        CustomsPaymentFactCurrencyCode = 641,
        CustomsPaymentFactStateCode = 642,
        CustomsPaymentMethod = 643,
        CustomsPaymentMult = 644,
        CustomsPaymentName = 645,
        CustomsPaymentQual = 646,
        CustomsPaymentRate = 647,
        CustomsPaymentRateDoc = 648,
        CustomsPaymentSum = 649,
        CustomsPaymentUnit = 650,
        CustomsPaymentVAT = 651,
        CustomsPenalty = 652,
        CustomsPenaltyDate = 653,
        CustomsPenaltyVAT = 654,
        CustomsPostBrutto = 655,
        CustomsPostCost = 656,
        CustomsPostCurrencyName = 657,
        CustomsPostNetto = 658,
        CustomsPostQty = 659,
        CustomsProcedureCode = 660,
        CustomsRecycledPostBrutto = 661,
        CustomsRecycledPostCost = 662,
        CustomsRecycledPostCurrencyName = 663,
        CustomsRecycledPostNetto = 664,
        CustomsRecycledPostQty = 665,
        CustomsVatPaymentDate = 669,
        CustomsVatRate = 670,
        DD = 671,
        DTC = 672,
        DateEndAction = 674,
        DateOfPriceFormation = 676,
        DateProduction = 677,
        DateStartAction = 678,
        DealNatureAgreement = 679,
        DealNatureNotValue = 680,
        DeclarationBaseFormGUIDEGAIS = 681,
        DescriptionOfGoods = 683,
        DescriptionOfGroodsDt1 = 684,
        DigitCode = 686,
        DisclaimerCode = 687,
        DocCarrier = 688,
        DocComment = 689,
        DocCustomsOfficeCode = 691,
        DocDeclarant = 692,
        DocGuid = 693,
        DocId = 694,
        DocNumber = 695,
        DocOrder = 696,
        DocPostedDateTime = 697,
        DocPostedDateTimeLocal = 698,
        DocPresented = 699,
        DocRecipient = 700,
        DocSender = 701,
        DocType = 702,
        DocmentApplicationAmountProduct = 703,
        DocmentApplicationWeightProduct = 704,
        DocumentAdditional = 705,
        DocumentAdditional1 = 706,
        DocumentAdditional2 = 707,
        DocumentAdditional3 = 708,
        DocumentAdditional4 = 709,
        DocumentAdditional5 = 710,
        DocumentAdditional6 = 711,
        DocumentAdditional7 = 712,
        DocumentAdditional8 = 713,
        DocumentAdditional9 = 714,
        DocumentAdmission = 715,
        DocumentBypass = 717,
        DocumentCertificate = 718,
        DocumentFormNumber = 721,
        DocumentFormNumber1 = 722,
        DocumentFormNumber2 = 723,
        DocumentFormNumber3 = 724,
        DocumentFormNumber4 = 725,
        DocumentFormNumber5 = 726,
        DocumentFormNumber6 = 727,
        DocumentFormNumber7 = 728,
        DocumentFormNumber8 = 729,
        DocumentFormNumber9 = 730,
        DocumentFoundManufactureDate = 731,
        DocumentFoundPresentedDate = 732,
        DocumentLawDate = 734,
        DocumentLawDate1 = 735,
        DocumentLawDate2 = 736,
        DocumentLawDate3 = 737,
        DocumentLawDate4 = 738,
        DocumentLawDate5 = 739,
        DocumentLawDate6 = 740,
        DocumentLawDate7 = 741,
        DocumentLawDate8 = 742,
        DocumentLawDate9 = 743,
        DocumentName = 744,
        DocumentNumber = 745,
        DocumentQuantity = 756,
        DocumentQuantity1 = 757,
        DocumentQuantity2 = 758,
        DocumentQuantity3 = 759,
        DocumentRecipientAddress = 760,
        DocumentRecipientForeign = 761,
        DocumentRecipientId = 762,
        DocumentRecipientId1 = 763,
        DocumentRecipientId2 = 764,
        DocumentRecipientId3 = 765,
        DocumentRecipientId4 = 766,
        DocumentRecipientId5 = 767,
        DocumentRecipientId6 = 768,
        DocumentRecipientId7 = 769,
        DocumentRecipientId8 = 770,
        DocumentRecipientId9 = 771,
        DocumentRecipientName = 772,
        DocumentSignOriginCurrent = 773,
        DocumentSignOriginCurrent1 = 774,
        DocumentSignOriginCurrent2 = 775,
        DocumentSignOriginCurrent3 = 776,
        DocumentSignOriginCurrent4 = 777,
        DocumentSignOriginCurrent5 = 778,
        DocumentSignOriginCurrent6 = 779,
        DocumentSignOriginCurrent7 = 780,
        DocumentSignOriginCurrent8 = 781,
        DocumentSignOriginCurrent9 = 782,
        DocumentSignOriginOriginal = 783,
        DocumentSignOriginOriginal1 = 784,
        DocumentSignOriginOriginal2 = 785,
        DocumentSignOriginOriginal3 = 786,
        DocumentSignOriginOriginal4 = 787,
        DocumentSignOriginOriginal5 = 788,
        DocumentSignOriginOriginal6 = 789,
        DocumentSignOriginOriginal7 = 790,
        DocumentSignOriginOriginal8 = 791,
        DocumentSignOriginOriginal9 = 792,
        DocumentType = 793,
        DriverCertificate = 794,
        DriverCertificateDate = 795,
        DtInvoice = 828,
        DutiableCostAmount = 830,
        DutyCalculationBaseAmount = 831,
        DutyProduct = 832,
        EnsTruIntegrateCode = 835,
        EntryDate = 836,
        Etsng = 837,
        ExciseAmount = 838,
        ExciseCodeBrands = 839,
        ExciseCountBrands = 840,
        ExciseCountFalseBrands = 841,
        ExciseMarkes = 842,
        ExciseMarkesCount = 843,
        ExciseStampNumber = 845,
        ExpenseCount = 849,
        ExpiryDate = 852,
        ExporterBIN = 853,
        ExporterName = 854,
        ExporterOKED = 855,
        ExporterOKPO = 856,
        ExporterOKPOBIN = 857,
        ExporterOKSO = 858,
        ExporterType = 859,
        FSUnitOfMeasurement = 861,
        FTSGodDate = 862,
        FTSGodName = 863,
        FTSGodNumber = 864,
        FilamentGramm3DMnrProdCompl = 865,
        FilamentHeightMnrProdCompl = 866,
        FilamentWeightMnrProdCompl = 867,
        FilamentWidthMnrProdCompl = 868,
        FineWeigth = 869,
        Form = 872,
        Formula1 = 873,
        Formula10 = 874,
        Formula2 = 875,
        Formula3 = 876,
        Formula4 = 877,
        Formula5 = 878,
        Formula6 = 879,
        Formula7 = 880,
        Formula8 = 881,
        Formula9 = 882,
        Formula_AlcStrengthAfterWriteOff = 883,
        Formula_AlcStrengthBeforeWriteOff = 884,
        Formula_BottlesInUpakovka = 885,
        Formula_BottlingDateInWeeks = 886,
        Formula_CountOfWriteOffInterraptions = 887,
        Formula_CountOfWriteOffParticipation = 888,
        Formula_DaysFromPosted = 889,
        Formula_DaysFromPostedLocal = 890,
        Formula_DocPostedDateTimeLocal = 891,
        Formula_DocPostedDateTimeLocal_Introduced = 892,
        Formula_DocPostedDateTime_Introduced = 893,
        Formula_ListOfAdditiveEANs = 894,
        Formula_ListOfGTINs = 895,
        Formula_NettoAfterWriteOff = 896,
        Formula_NettoBeforeWriteOff = 897,
        Formula_PureAlcoholAfterWriteOff = 898,
        Formula_PureAlcoholBeforeWriteOff = 899,
        Formula_QtyAfterWriteOff = 900,
        Formula_VolumeAfterWriteOff = 901,
        Formula_VolumeBeforeWriteOff = 902,
        FreightRateProduct = 903,
        GCAdmissionsCode = 904,
        GTDGoodsNumber = 914,
        GTDNumber = 916,
        GaryWeigth = 917,
        GoldWeigth = 918,
        GoodsBrandModelsArticles = 919,
        GoodsCode = 920,
        GoodsComment = 921,
        GoodsCustomsPayments = 922,
        GoodsDescriptionAdditional = 925,
        GoodsDescriptionMarking = 926,
        GoodsFromRegistryName = 946,
        GoodsGraphMark13 = 948,
        GoodsGraphMark14 = 949,
        GoodsMark = 952,
        GoodsMarking = 953,
        GoodsModelRu = 955,
        GoodsPackageMark = 962,
        GoodsPairmentCurrency = 963,
        GoodsPreferences = 964,
        GoodsPrice2 = 966,
        GoodsPriceUom = 967,
        GoodsReason = 970,
        GoodsRef = 971,
        GoodsTNVEDCode = 975,
        GoodsTSDescription = 976,
        GoodsTSPackageKind = 977,
        GoodsTSPaymentCurrency = 978,
        GoodsTSPaymentRate = 979,
        GoodsTSPaymentRate2 = 980,
        GoodsTSRemark = 981,
        GoodsUserField = 982,
        GuaranteeLetterGp2 = 996,
        IM3141Radius = 1000,
        IM31SerialNumberGroup = 1002,
        IdentNomerMnrProdCompl = 1004,
        IdentityNumber = 1006,
        IgisCase = 1007,
        IgisCode = 1008,
        IncentivesAmount = 1009,
        IncentivesCode = 1010,
        IncomeDocumentNumber = 1011,
        IncomeInvoiceCode = 1012,
        IncomeInvoiceDate = 1013,
        IndividualInvoice = 1014,
        InventorySign = 1016,
        InvoiceCurrency = 1019,
        InvoiceGTDCostAmount = 1020,
        InvoiceOwnerForm = 1022,
        InvoicePaymentProduct = 1023,
        InvoiceTransportPackType = 1024,
        IridiumWeigth = 1025,
        IsСustomCost = 1027,
        KPU_ExpressNumber = 1028,
        LicenseDate = 1039,
        LicenseDocument = 1040,
        LicenseNumber = 1041,
        LineNumber2 = 1043,
        ManufacturerAddress = 1047,
        ManufacturerCountry = 1048,
        ManufacturerDeclaration = 1049,
        ManufacturerDocCode = 1050,
        ManufacturerDocDate = 1051,
        ManufacturerDocNumber = 1052,
        ManufacturerDocSigner = 1053,
        ManufacturerINN = 1054,
        ManufacturerItemCode = 1055,
        ManufacturerNameRus = 1057,
        ManufacturerOGRN = 1058,
        MeasureUnitQualifierCode = 1061,
        Measurement = 1063,
        MnrProductArticleName = 1065,
        MnrProductArticleNumber = 1066,
        MnrProductBatchNumber = 1068,
        MnrProductComplianceContract = 1070,
        MnrProductComplianceDocs = 1071,
        MnrProductComplianceSertDate = 1072,
        MotorVehicleType = 1075,
        MotorVehicleType2 = 1076,
        MotorVehicleType3 = 1077,
        NaimMnrProdCompl = 1079,
        NationalGoodsMark = 1080,
        NetWeightPP = 1084,
        NomenclatureCode = 1087,
        Okpd2 = 1090,
        OperationDateTime = 1091,
        OperationalCost = 1093,
        OperationalCostInDollar = 1094,
        OperationalCountryOrigin = 1095,
        OperationalQuantity = 1096,
        OwnSign = 1100,
        PARAMETER = 1101,
        PackInfoKind = 1102,
        PackageAmountFactOfMarks = 1103,
        PackageAmountOfMarks = 1104,
        PackageCountPallete = 1108,
        PackageKind = 1109,
        PackageKind1 = 1110,
        PackageMark = 1111,
        PackageMarkSign = 1112,
        PackageMarkingText = 1113,
        PackageQuantity = 1114,
        PackageRestriction = 1115,
        PackageType = 1116,
        PackageTypeGp2 = 1117,
        Packaging = 1119,
        PalladiumWeigth = 1124,
        PartNumber = 1126,
        PassengerRequested = 1127,
        PassportNumber = 1128,
        PaymentBase = 1129,
        PaymentCode = 1130,
        PaymentCode7 = 1131,
        PaymentCurr = 1132,
        PaymentNbCurCurr = 1133,
        PaymentNbCurSum = 1134,
        PaymentPlatCurr = 1135,
        PaymentPlatSum = 1136,
        PaymentSum = 1137,
        PaymentType = 1138,
        PermissionDoc = 1139,
        PermitDocumentDate = 1140,
        PermitDocumentKind = 1141,
        PermitDocumentNumber = 1142,
        PermitIndicator = 1143,
        PlacesCount = 1144,
        PlatinaWeigth = 1145,
        PostponementDate = 1146,
        PrecedingDocDate = 1147,
        PrecedingDocGoodsNumber = 1148,
        PrecedingDocKind = 1149,
        PrecedingDocNumber = 1150,
        Precursor = 1151,
        PrecursorCode = 1152,
        PreferenceCode = 1153,
        PreferenceDuty = 1154,
        PreferenceExcise = 1155,
        PreferenceNDS = 1156,
        PreferenceProcedure = 1157,
        PreferenceSbor = 1158,
        PreviousDocument = 1160,
        PreviousDocumentMark = 1172,
        PreviousDocumentMark1 = 1173,
        PreviousDocumentMark2 = 1174,
        PreviousDocumentMark3 = 1175,
        PreviousDocumentMark4 = 1176,
        PreviousDocumentMark5 = 1177,
        PreviousDocumentMark6 = 1178,
        PreviousDocumentMark7 = 1179,
        PreviousDocumentRadioButtonsGroup = 1180,
        Price = 1181,
        PricelPairmentCurrencyCode = 1182,
        PrintCount = 1183,
        ProductAlcCode = 1184,
        ProductArticle = 1185,
        ProductBottlingDate = 1186,
        ProductCreateEGAISDate = 1189,
        ProductCustomsFee = 1190,
        ProductDescription = 1191,
        ProductEGAISComment = 1192,
        ProductEGAISStatus = 1193,
        ProductFormANumber = 1195,
        ProductFormBNumber = 1196,
        ProductPart_BagNumber = 1198,
        ProductPart_BagQty = 1199,
        ProductSku_AlcoholicStrength = 1200,
        ProductSku_Barcode = 1201,
        ProductSku_Description = 1203,
        ProductSku_PackingType = 1207,
        ProductSku_ProductAlcoholic = 1208,
        ProductSku_ProductQuality = 1209,
        ProductSku_ProductType = 1210,
        ProductSku_Volume = 1211,
        ProductSub_BatchNumber = 1212,
        ProductSub_CertificateDate = 1214,
        ProductSub_CertificateNumber = 1215,
        ProductSub_Comment = 1216,
        ProductSub_CustomsValueCurrency = 1220,
        ProductSub_Description = 1221,
        ProductSub_ExciseStampNumbers = 1222,
        ProductSub_ExciseStampQty = 1223,
        ProductSub_ExpirationDate = 1225,
        ProductSub_ItemNumber = 1227,
        ProductSub_LicenseDate = 1228,
        ProductSub_LicenseNumber = 1229,
        ProductSub_Marking = 1230,
        ProductSub_MarkingQty = 1231,
        ProductSub_OperationAttribute = 1233,
        ProductSub_Outline_Height = 1234,
        ProductSub_Outline_Length = 1235,
        ProductSub_PermitDate = 1237,
        ProductSub_PermitNumber = 1238,
        ProductSub_Remark = 1242,
        ProductSub_StatisticalValue = 1244,
        ProductSub_StockRecordDate = 1245,
        ProductSub_StockRecordNumber = 1246,
        ProductSub_StockRecordSheet = 1247,
        ProductSub_StockRecordSum = 1248,
        ProductSub_StockRecordSumCurrency = 1249,
        ProductSub_StorageLocation = 1250,
        ProductSub_TransportPackageQty = 1251,
        ProductSub_Volume = 1252,
        ProductSub_WriteOffCurrency = 1253,
        ProductSub_WriteOffSum = 1254,
        ProductTTNDate = 1255,
        ProductTTNNumber = 1256,
        PropertyCode = 1258,
        PropertyCode10 = 1259,
        PropertyCode97 = 1260,
        ProviderGs = 1261,
        PureAlcoholAfterWriteOff = 1262,
        QuotaMeasureUnitCode = 1265,
        QuotaMeasureUnitName = 1266,
        QuotaQuantity = 1267,
        Rate = 1268,
        Rate906 = 1269,
        RateAdditionalChargeType = 1270,
        RateAdditionalChargeType7 = 1271,
        RatePaymentsTS = 1272,
        RatePaymentsTS2 = 1273,
        RealChemicalComposition = 1274,
        RealCost = 1275,
        RealCostInDollar = 1276,
        RealCountryOrigin = 1277,
        RealDateOfPriceFormation = 1278,
        RealManufacturer = 1279,
        RealQuantity = 1280,
        RealRate = 1281,
        RealSample = 1282,
        ReceiptCurrencyName = 1284,
        ReceiptDate = 1285,
        ReceiptInvoiceCost = 1286,
        ReceiptQty = 1288,
        ReceiveIndividualDocNumber = 1289,
        ReceiveIndividualDocSeries = 1290,
        ReceiveIndividualDocType = 1291,
        Reference1 = 1294,
        Reference2 = 1295,
        Reference3 = 1296,
        RegimeGoodsAuxiliary = 1297,
        ReliefFlag = 1298,
        ReliefID = 1299,
        RemainingCount = 1300,
        RhodiumWeigth = 1301,
        SKZCode = 1302,
        Sample = 1304,
        SellAgreementCode = 1305,
        SellAgreementDate = 1306,
        SellInvoiceCode = 1307,
        SellInvoiceDate = 1308,
        SellInvoiceLine = 1309,
        SellerTitle = 1310,
        SendIndividalDocNummber = 1311,
        SendIndividalDocSeries = 1312,
        SendIndividalDocType = 1313,
        SenderName = 1315,
        SenderWithaddress = 1316,
        Sheet31SizeVolume = 1320,
        ShipperAddress = 1322,
        ShipperGLN = 1323,
        Sign = 1324,
        SilverWeigth = 1326,
        SimplePolynom = 1327,
        SkuDimensionSize = 1328,
        Slot = 1329,
        SpecialClassifier = 1330,
        SpecificAlloy = 1332,
        SpecificFine = 1333,
        SpecificGary = 1334,
        SpecificGold = 1335,
        SpecificIridium = 1336,
        SpecificPalladium = 1337,
        SpecificPlatina = 1338,
        SpecificPrecursor = 1339,
        SpecificRhodium = 1340,
        SpecificSilver = 1341,
        StandartMnrProdCompl = 1342,
        StatisticalCostAmount = 1343,
        StickerNumber = 1344,
        StorageCount = 1345,
        StorageDays = 1346,
        StorageStartDate = 1348,
        StorageTime = 1349,
        SupplierPackType = 1352,
        SupportingDocument = 1353,
        TNVEDOfCustomsUnionCode = 1354,
        TechnicalRegulationsMark = 1355,
        TechnicalRegulationsMarking = 1356,
        TnvdCode = 1357,
        TnvedParent = 1359,
        TotalAdditionalCharge = 1361,
        TotalAdditionalCharge7 = 1362,
        TotalCost = 1363,
        TotalCustomsCost = 1364,
        TotalJunkWeigth = 1365,
        TradingCountry = 1368,
        TransportAction = 1369,
        TransportIdentity = 1370,
        TransportNationalityType = 1371,
        TransportPackageType = 1372,
        TransportTicket = 1373,
        TransportType = 1374,
        TsMark = 1375,
        Type = 1376,
        Unit = 1378,
        UnitMarked = 1381,
        UnloadingDate = 1385,
        UnloadingNumber = 1386,
        VATConversionToNationalCurrency = 1388,
        VATRatioResult = 1389,
        VIN = 1391,
        ValuationMethodCode = 1392,
        VehicleAllowedWeight = 1394,
        VehicleCategory = 1396,
        VehicleColor = 1398,
        VehicleFSET = 1400,
        VehicleSaleRecD = 1403,
        VehicleSaleRecM = 1404,
        VehicleSaleRecY = 1405,
        VehicleToUnladenMass = 1406,
        VehicleWeightDifferenceBrand = 1407,
        VehicleWeightDifferenceTare = 1408,
        VolumeAfterWriteOff = 1410,
        WarehouseServicesPaymentProduct = 1411,
        Weight = 1415,
        WriteOffAlcCode = 1416,
        WriteOffAlcStrength = 1417,
        WriteOffComment = 1420,
        WriteOffCreateDate = 1421,
        WriteOffCurrencyName = 1422,
        WriteOffCustomsProcedureCode = 1423,
        WriteOffDeclarant = 1424,
        WriteOffDocDate = 1425,
        WriteOffDocNumber = 1426,
        WriteOffDocType = 1427,
        WriteOffEGAISID = 1428,
        WriteOffFormANumber = 1429,
        WriteOffFormBNumber = 1430,
        WriteOffInvoiceCost = 1431,
        WriteOffPureAlcohol = 1433,
        WriteOffReason = 1435,
        WriteOffStatusEGAIS = 1436,
        WriteOffTTNDate = 1437,
        WriteOffTTNNumber = 1438,
        WriteOffTradingCountry = 1439,
        WriteOffUser = 1440,
        WriteOffVolume = 1441,
        _10_1 = 1442,
        УведомлениеГодностиНомерСтроки = 1443,
        УведомлениеНомерДТ = 1444,
        УведомлениеСтатьяРасходаОтчета = 1445,
        // Parameters that the product editor's other column lists (vehicles, goods list, express and
        // purchase documents) name; appended with their own numbers.
        BalanceCount = 1446,
        BodyVIN = 1447,
        CabinVIN = 1448,
        ChassisVIN = 1449,
        DTD = 1450,
        DTSCost = 1451,
        DTSCustomsValue = 1452,
        DTSImportTaxRate = 1453,
        DTSImportTaxRateCalculationForm = 1454,
        DTSImportTaxSum = 1455,
        DTSMeasureCount = 1456,
        DTSMeasureType = 1457,
        DTSNetWeight = 1458,
        DTSPreferenceCode = 1459,
        DTSSumExclusionCode = 1460,
        DTSTaxBaseSum = 1461,
        DTSTborRate = 1462,
        DTSTborRateCalculationForm = 1463,
        DTSTborSum = 1464,
        EngineHP = 1465,
        EngineKW = 1466,
        EngineRatio5 = 1467,
        EngineVolumeRatio = 1468,
        ExciseMarkMeasureQuantity = 1469,
        ExciseMarkMeasureType = 1470,
        ExciseMarkNumber = 1471,
        ExciseWeightWithMark = 1472,
        ExciseWeightWithoutMark = 1473,
        ExpressDTDocDate = 1483,
        ExpressDTDocDate10 = 1484,
        ExpressDTDocDate2 = 1485,
        ExpressDTDocDate3 = 1486,
        ExpressDTDocDate4 = 1487,
        ExpressDTDocDate5 = 1488,
        ExpressDTDocDate6 = 1489,
        ExpressDTDocDate7 = 1490,
        ExpressDTDocDate8 = 1491,
        ExpressDTDocDate9 = 1492,
        ExpressDTDocName = 1493,
        ExpressDTDocName10 = 1494,
        ExpressDTDocName2 = 1495,
        ExpressDTDocName3 = 1496,
        ExpressDTDocName4 = 1497,
        ExpressDTDocName5 = 1498,
        ExpressDTDocName6 = 1499,
        ExpressDTDocName7 = 1500,
        ExpressDTDocName8 = 1501,
        ExpressDTDocName9 = 1502,
        ExpressDTDocNumber = 1503,
        ExpressDTDocNumber10 = 1504,
        ExpressDTDocNumber2 = 1505,
        ExpressDTDocNumber3 = 1506,
        ExpressDTDocNumber4 = 1507,
        ExpressDTDocNumber5 = 1508,
        ExpressDTDocNumber6 = 1509,
        ExpressDTDocNumber7 = 1510,
        ExpressDTDocNumber8 = 1511,
        ExpressDTDocNumber9 = 1512,
        GoodsAdditionalCode = 1516,
        GoodsHSCode = 1517,
        H = 1518,
        InvoiceDeclarationNumberOrFakeId = 1519,
        IssueYear = 1520,
        L = 1521,
        LGotsCategory = 1522,
        Mass = 1523,
        PMBuyerProductName = 1524,
        PMEventType = 1525,
        PMGoodDescription = 1526,
        PMGoodNumber = 1527,
        PMIndividualInvoice = 1528,
        PMLineCostNative = 1529,
        PackKind = 1530,
        PackageMode = 1531,
        PackingKindDescription = 1532,
        PalletType = 1533,
        PalletWeight = 1534,
        PlacesOnPallet = 1535,
        ProductCharacteristic = 1538,
        ProductCustomsFeeCalculationForm = 1539,
        ProductCustomsFeeRate = 1540,
        ProductCustomsFeeSum = 1541,
        ProductCustomsPrivilege = 1542,
        ProductCustomsPrivilegeCurrency = 1543,
        ProductCustomsPrivilegeMeasureQuantity = 1544,
        ProductCustomsPrivilegeMeasureType = 1545,
        ProductDescriptionOfGoods = 1546,
        ProductEventType = 1547,
        ProductExpressDTPlaceScore = 1548,
        ProductGoodBarCode = 1549,
        ProductGoodsCount = 1550,
        ProductId = 1552,
        ProductIsOver = 1553,
        ProductPackagingType = 1556,
        ProductPartOfGtd = 1557,
        ProductPosition = 1558,
        ProductSKUProdBuh = 1559,
        ProductSTOrderId = 1560,
        ProductTaxesPaymentsCode = 1561,
        ProductTaxesTotalForKind = 1562,
        TransmisionType = 1565,
        W = 1566,
        WheelCount = 1568,
        WheelFormula = 1569,
        WheelType = 1570,
    }
}
