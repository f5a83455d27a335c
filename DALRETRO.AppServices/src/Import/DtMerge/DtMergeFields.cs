/*
 * Declares, once each, the product values that merging an FS receipt with its declaration copies,
 * and the field sets built from them. Every set and the IM-77 grid reuse the same field instances,
 * so a field found in one set is the same object in any other. The goods row and the 31.1 row hold
 * the same seventeen fields. The balance row drops the identifier, quantity, places and weights,
 * and adds sender and procedure. The grid has nineteen columns: one for each goods-row field, plus
 * two that carry a reason text instead of a merge field.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Import.DtMerge
{
    /// <summary>
    /// The one schema of what merging an FS receipt with its declaration (XD3) carries over: the
    /// declaration's goods row, its 31.1 rows, the rows of a balance receipt, and the IM-77 grid
    /// built from the same fields.
    /// </summary>
    public static class DtMergeFields
    {
        /// <summary>
        /// Each field takes a Russian title for display, then the product property names it copies,
        /// in the order given. Identifier heads the goods and 31.1 rows and is the first grid
        /// column, shown through its own template.
        /// </summary>
        public static readonly ProductMergeField Identifier = new ProductMergeField("Идентификатор", "FSIdentifier");
        public static readonly ProductMergeField Name = new ProductMergeField("Наименование", "Name");
        /// <summary>
        /// Copies the TN VED tree and unit properties together with the code. The grid shows the
        /// tree description and the unit in separate columns that have no merge field of their own.
        /// </summary>
        public static readonly ProductMergeField TnvedCode = new ProductMergeField("Код ТН ВЭД", "TnvedCode", "TnvedTree", "TnvedUnit");
        /// <summary>
        /// Copies the country object and its ID property as one field.
        /// </summary>
        public static readonly ProductMergeField OriginCountry = new ProductMergeField("Страна происхождения", "Country", "OriginCountryId");
        public static readonly ProductMergeField Manufacturer = new ProductMergeField("Производитель", "Manufacturer");
        /// <summary>
        /// Quantity and its unit form one field. Together with places and both weights, it is
        /// absent from the balance row, which keeps its own quantity and weights.
        /// </summary>
        public static readonly ProductMergeField Quantity = new ProductMergeField("Количество", "QtyTransp", "Unit");
        public static readonly ProductMergeField PackCount = new ProductMergeField("Количество мест", "PackCount");
        public static readonly ProductMergeField Netto = new ProductMergeField("Вес нетто", "Netto");
        public static readonly ProductMergeField Brutto = new ProductMergeField("Вес брутто", "Brutto");
        /// <summary>
        /// The cost and payment fields from here through NDS appear in all three rows and in the
        /// grid.
        /// </summary>
        public static readonly ProductMergeField InvoiceCost = new ProductMergeField("Фактурная стоимость", "InvoiceCost");
        public static readonly ProductMergeField CustomsCost = new ProductMergeField("Таможенная стоимость", "CustomsCost");
        public static readonly ProductMergeField Sbor = new ProductMergeField("Таможенный сбор", "Sbor");
        public static readonly ProductMergeField Duty = new ProductMergeField("Пошлина", "DutySum");
        public static readonly ProductMergeField Antidemping = new ProductMergeField("Антидемпинговая пошлина", "AntidempingSum");
        public static readonly ProductMergeField NDS = new ProductMergeField("НДС", "NDSSum");
        /// <summary>
        /// Contract and invoice each carry a box 44 name together with its date. The grid shows
        /// them through the name parameter types.
        /// </summary>
        public static readonly ProductMergeField Contract = new ProductMergeField("Договор", "G44ContractName", "G44ContractDate");
        public static readonly ProductMergeField Invoice = new ProductMergeField("Инвойс", "G44InvoiceName", "G44InvoiceDate");
        /// <summary>
        /// Contractor and Procedure are used only by the balance row, which lists them first. The
        /// goods row, the 31.1 row and the grid leave them out.
        /// </summary>
        public static readonly ProductMergeField Contractor = new ProductMergeField("Отправитель", "Contractor");
        public static readonly ProductMergeField Procedure = new ProductMergeField("Процедура", "FSProcedure");

        /// <summary>
        /// Goods row of the declaration (graphs 31-47).
        /// </summary>
        public static readonly ReadOnlyCollection<ProductMergeField> FSReceiptDtRow = new ReadOnlyCollection<ProductMergeField>(new[]
        {
            Identifier, Name, TnvedCode, OriginCountry, Manufacturer, Quantity, PackCount, Netto, Brutto,
            InvoiceCost, CustomsCost, Sbor, Duty, Antidemping, NDS, Contract, Invoice
        });

        /// <summary>
        /// Row of graph 31.1 under a goods row.
        /// </summary>
        public static readonly ReadOnlyCollection<ProductMergeField> FSReceiptInvoiceRow = new ReadOnlyCollection<ProductMergeField>(new[]
        {
            Identifier, Name, TnvedCode, OriginCountry, Manufacturer, Quantity, PackCount, Netto, Brutto,
            InvoiceCost, CustomsCost, Sbor, Duty, Antidemping, NDS, Contract, Invoice
        });

        /// <summary>
        /// Row of a balance receipt: it is found by declaration number, goods number and
        /// identifier, and keeps its own quantity and weights.
        /// </summary>
        public static readonly ReadOnlyCollection<ProductMergeField> FSBalanceReceiptRow = new ReadOnlyCollection<ProductMergeField>(new[]
        {
            Contractor, Procedure, Name, TnvedCode, OriginCountry, Manufacturer,
            InvoiceCost, CustomsCost, Sbor, Duty, Antidemping, NDS, Contract, Invoice
        });

        /// <summary>
        /// Columns of the FS receipt (IM-77) grid, in display order.
        /// </summary>
        public static readonly IReadOnlyList<FSReceipt77Column> FSReceipt77Columns = new List<FSReceipt77Column>
        {
            new FSReceipt77Column(ParameterType.FSIdentifier, Identifier, "", "fsIdentifierTemplate"),
            new FSReceipt77Column(ParameterType.Name, Name),
            new FSReceipt77Column(ParameterType.TnvedCode, TnvedCode),
            new FSReceipt77Column(ParameterType.TnvedTreeDescription, "Описание берется из справочника ТН ВЭД по коду товара"),
            new FSReceipt77Column(ParameterType.OriginCountry, OriginCountry),
            new FSReceipt77Column(ParameterType.Manufacturer, Manufacturer),
            new FSReceipt77Column(ParameterType.QtyTransp, Quantity),
            new FSReceipt77Column(ParameterType.TnvedUnit, "Единица измерения берется из справочника ТН ВЭД по коду товара"),
            new FSReceipt77Column(ParameterType.PackCount, PackCount),
            new FSReceipt77Column(ParameterType.Netto, Netto),
            new FSReceipt77Column(ParameterType.Brutto, Brutto),
            new FSReceipt77Column(ParameterType.InvoiceCost, InvoiceCost),
            new FSReceipt77Column(ParameterType.CustomsCost, CustomsCost),
            new FSReceipt77Column(ParameterType.Sbor, Sbor),
            new FSReceipt77Column(ParameterType.DutySum, Duty),
            new FSReceipt77Column(ParameterType.AntidempingSum, Antidemping),
            new FSReceipt77Column(ParameterType.NDSSum, NDS),
            new FSReceipt77Column(ParameterType.G44ContractName, Contract),
            new FSReceipt77Column(ParameterType.G44InvoiceName, Invoice)
        };
    }
}
