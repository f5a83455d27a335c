/*
 * Enumerations shared across the domain: document kinds, grouping modes, check severities, customs
 * direction, license items and operations, cost allocation methods, icons, extra-code status,
 * features, a grouping bitmask, merge parameters, report grouping and MNR grouping. Most members
 * carry explicit numbers. Where a member has none, C# numbers it one past the previous member,
 * which matters in DocType and MergeParameterType. GroupingFieldMask is the only bit-flag set
 * here. System.ComponentModel Description attributes attach Russian display text to members of
 * DocumentIconType and MergeParameterType.
 */
using Sector.Registry;
using System;
using System.ComponentModel;

namespace DALRETRO.Domain.Enum
{
    public enum DocType
    {
        None = 0,
        SpecificDocument = 1,
        FormatDTDocument = 2,
        GoodsTS = 3,
        Nomenclature = 4,
        PurchaseInvoice = 5,
        ExpenseInvoice = 6,
        PurchaseInvoicePT = 7,
        FSReceipt = 8,
        FSExpense = 9,
        FSReceipt77 = 10,
        CSReceipt = 11,
        CSExpense = 12,
        ExpressDT = 13,
/// <summary>
/// These three implicit members follow ExpressDT = 13, so VskladGTD is 14,
/// MnrProductComplianceCatalog 15 and ChangeFreeStore 16. Acceptance = 17 then continues without a
/// gap; inserting a member here would duplicate 17.
/// </summary>
VskladGTD,
MnrProductComplianceCatalog,
        // FormatDt that moves goods from one free store to another
        ChangeFreeStore,
        Acceptance = 17,
        SelectedGTD = 18
    }

    /// <summary>
    /// None = 0 is the default value when no grouping mode is set.
    /// </summary>
    public enum FormatDTGroupType
    {
        None = 0,
        UnGroup = 1,
        UseGroupAttribute = 2,
        UseGroupAttributeAndAnnex1 = 3,
        /// <summary>
        /// The unary plus changes nothing, so Tnved is 4 and the sequence runs 0 to 8 without gaps.
        /// </summary>
        Tnved = +4,
        TnvedAndAnnex1 = 5,
        WriteOffGroup = 6,
        GroupDT = 7,
        GroupExport = 8
    }

    public enum FlkErrorTypes
    {
        None = 0,
        Trivial = 1,
        Warning = 2,
        /// <summary>
        /// Erorr, spelled as it stands, is the highest severity, 3. Comparisons by number order the
        /// severities None &lt; Trivial &lt; Warning &lt; Erorr.
        /// </summary>
        Erorr = 3,
    }

    /// <summary>
    /// Backed by byte, so values fit in one byte. There is no zero member, so
    /// default(GtdDirectionEnum) is unnamed.
    /// </summary>
    public enum GtdDirectionEnum : byte
    {
        Import = 1,
        Export = 2,
        TransitImport = 3,
        TransitExport = 4
    }

    /// <summary>
    /// Every member has an explicit value from 0 to 32, so reordering lines does not change stored
    /// numbers.
    /// </summary>
    public enum LicItem
    {
        Jornal = 0,
        SpecFile = 1,
        SpecDoc = 2,
        DtDoc = 3,
        Config = 4,
        Canalogs = 5,
        Users = 6,
        Updater = 7,
        CSReciept = 8,
        Coming = 9,
        DALRETRO = 10,
        DocSpecification = 11,
        Docs = 12,
        DocumentEditing = 13,
        DocumentsCatalog = 14,
        E_StackExpenseInvoice = 15,
        ExpressDT = 16,
        FormatDT = 17,
        GTD = 18,
        Invoice = 19,
        Kaspi = 20,
        Lic_113 = 21,
        NomenclatureForDt = 22,
        Program = 23,
        PurchaseInvoice = 24,
        Registry = 25,
        RsTovarMain = 26,
        Spec = 27,
        SpecData = 28,
        Spr = 29,
        Vsklad = 30,
        addDocFormatDT = 31,
        addDocSpecification = 32
    }

    /// <summary>
    /// Explicit values 0 to 34 keep stored operation codes stable however the lines are ordered.
    /// </summary>
    public enum LicOper
    {
        Create = 0,
        Open = 1,
        View = 2,
        Edit = 3,
        Delete = 4,
        Refresh = 5,
        Find = 6,
        Copy = 7,
        Paste = 8,
        Load = 9,
        Save = 10,
        Exec = 11,
        Check = 12,
        Add = 13,
        All = 14,
        CopyProduct = 15,
        EditDocument = 16,
        Execute = 17,
        Import = 18,
        ImportUpd = 19,
        Insert = 20,
        Log_11 = 21,
        Log_3 = 22,
        NSI = 23,
        Read = 24,
        Redact = 25,
        Saveas = 26,
        Select = 27,
        Update = 28,
        ViewDocument = 29,
        Watch = 30,
        Write = 31,
        WriteData = 32,
        addDocDataBase = 33,
        modify = 34
    }

    /// <summary>
    /// None = 0 marks no allocation method chosen, and the other methods run from 1 to 9.
    /// </summary>
    public enum AllocationAlgorithm
    {
        None = 0,
        Cost = 1,
        Brutto = 2,
        Netto = 3,
        Evenly = 4,
        CustomsCost = 5,
        AccrualBasis = 6,
        Quantity = 7,
        CostAllProductsDT = 8,
        EngineVolume = 9
    }

    /// <summary>
    /// None has no Description, so code reading display text through the attribute gets nothing for
    /// it.
    /// </summary>
    public enum DocumentIconType
    {
        None = 0,
        
        [Description("Значок 1")]
        IconType1 = 1,
        
        [Description("Значок 2")]
        IconType2 = 2,
        
        [Description("Значок 3")]
        IconType3 = 3,
        
        [Description("Значок 4")]
        IconType4 = 4,

        [Description("Значок 5")]
        IconType5 = 5
    }

    /// <summary>
    /// Valid is 0, so an uninitialized status reads as valid.
    /// </summary>
    public enum DopCodeStatus
    {
        Valid = 0,
        NotMatchCatalogs = 1,
        CodeNotWork = 2
    }

    /// <summary>
    /// Members start at 1, so default(Feature), which is 0, matches no named feature.
    /// </summary>
    public enum Feature
    {
        BaseSpecification = 1,
        STZ = 2
    }

    /// <summary>
    /// Each member is a single bit, so masks combine: TnvedCode|Country = 1|4 = 5. Name =
    /// 1&lt;&lt;16 = 65536, and all 17 fields together give 131071.
    /// </summary>
    [Flags]
    public enum GroupingFieldMask
    {
        None = 0,
        TnvedCode = 1 << 0,
        DopCode = 1 << 1,
        Country = 1 << 2,
        PreferenceDuty = 1 << 3,
        PreferenceExcise = 1 << 4,
        PreferenceNds = 1 << 5,
        PreferenceSbor = 1 << 6,
        IntellectPropertySign = 1 << 7,
        MnrAstana = 1 << 8,
        RegNoOIS = 1 << 9,
        RestrictionSign = 1 << 10,
        Trademark = 1 << 11,
        Brand = 1 << 12,
        Model = 1 << 13,
        ArticleDT = 1 << 14,
        GroupAttr = 1 << 15,
        Name = 1 << 16
    }

    /// <summary>
    /// Only TnvedCode has an explicit value. The rest are numbered on from it, so G44InvoiceDate is
    /// 14, and inserting a member shifts every later number.
    /// </summary>
    public enum MergeParameterType
    {
        [Description("Код ТНВЭД")]
        TnvedCode = 0,

        [Description("Марка товара")]
        ProductBrand,

        [Description("Единица измерения количества товара")]
        QtyTranspUnit,

        [Description("Вид упаковки")]
        PackingView,

        [Description("Производитель")]
        Manufacturer,

        [Description("Предшествующий документ (для ИМ-7070)")]
        PreviousReceiptNumDt,

        [Description("Страна происхождения товара")]
        OriginCountry,

        [Description("Рег. № ОИС")]
        RegNoOIS,

        [Description("Код МНР в Астана-1")]
        MnrAstana,

        [Description("Отправитель (общие данные)")]
        Consignor,

        [Description("Валюта (общие данные)")]
        Currency,
        
        [Description("Номер договора")]
        G44ContractName,

        [Description("Дата договора")]
        G44ContractDate,
        
        [Description("Номер инвойса")]
        G44InvoiceName, 
        
        [Description("Дата инвойса")]
        G44InvoiceDate 
    }

    /// <summary>
    /// None = 0 is the default, and the grouping kinds run 1 to 4.
    /// </summary>
    public enum PDReportGroupType
    {
        None = 0,
        Document = 1,
        DocumentCode = 2,
        Product = 3,
        WoDocument = 4
    }

    /// <summary>
    /// Статус документа (для представления в плоском списке заявок)
    /// </summary>
    public enum DocumentStatus
    {
        /// <summary>
        /// Не определен
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Актуален
        /// </summary>
        Actual = 1,
        
        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning = 2,
        
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 3
    }

    /// <summary>
    /// модификатор в конструкторе условий, может быть необходим для линковки (AND, OR, ...)
    /// </summary>
    public enum ConstructorModifier
    {
        /// <summary>
        /// логическое И, используется для линковки, например [ТНВЭД 010] И [Страна Россия]
        /// </summary>
        And = 0,

        /// <summary>
        /// логическое ИЛИ, используется для линковки, например [ТНВЭД 010] ИЛИ [Страна Россия]
        /// </summary>
        Or
    }

    /// <summary>
    /// None = 0 is the default, and CodeMera, Resolution and Product follow as 1 to 3.
    /// </summary>
    public enum MNRGroupType
    {
        None = 0,

        CodeMera = 1,

        Resolution = 2,

        Product = 3
    }
}
