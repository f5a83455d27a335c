/*
 * Product members for marking, excise and part-number data, cost-per-unit figures,
 * write-off-cancellation checks, and copying between instances. Most setters return early when the
 * value is unchanged; otherwise they store it, raise a change notification, and often call
 * DocumentHeaderUpdate so the owning document's header can refresh. The excise, MDP-part, grouping
 * and FS-detail setters skip that header call. Assign(Product) copies nearly every field through
 * the public setters, so each setter's guard and notifications run per field.
 * Assign(ProductCatalog) copies only a catalog subset, and Clone builds a new Product with Assign
 * and then copies ID and State, which Assign leaves alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.UserField;
using DALRETRO.Core;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Сущность "Товар"
    /// </summary>    
    public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
    {
        /// <summary>
        /// Коды идентификации товара КИЗ
        /// </summary>
        public string MarkingCodes
        {
            get
            {
                return markingCodes;
            }
            set
            {
                // String == compares text, not references, so assigning an equal string held in
                // another instance still returns here, raising no notification and no header
                // update.
                if (markingCodes == value) return;

                markingCodes = value;
                // The property notification is raised before DocumentHeaderUpdate, so listeners
                // see the new marking codes before the header recalculation runs.
                OnPropertyChanged("MarkingCodes");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Серийный номер товара GTIN (идентификатор из данных DataMatrix КИЗ)
        /// </summary>
        public string Gtin
        {
            get
            {
                return gtin;
            }
            set
            {
                // Same guard as MarkingCodes: when the text is equal, neither the notification nor
                // DocumentHeaderUpdate is triggered.
                if (gtin == value) return;
                gtin = value;
                OnPropertyChanged("Gtin");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Серийный номер товара NTIN (идентификатор из данных DataMatrix КИЗ)
        /// </summary>
        public string Ntin
        {
            get
            {
                return ntin;
            }
            set
            {
                // Equal text returns early; a change goes through the same
                // notify-then-header-update sequence as Gtin.
                if (ntin == value) return;
                ntin = value;
                OnPropertyChanged("Ntin");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Атрибут os (для feae > 2243)
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        public bool OSBind
        {
            // A null os and a false os both read as false; only a stored true gives true. Example:
            // os = null gives false, and os = true gives true.
            get { return os.HasValue && os.Value; }
            set
            {
                // The value goes through the OS property rather than the os field, so whatever
                // OS's setter does also runs here.
                OS = value;
                // No equality guard precedes this, so OSBind is notified on every assignment, even
                // when the value is unchanged.
                OnPropertyChanged("OSBind");
            }
        }

        /// <summary>
        /// Название товара
        /// </summary>
        public string GoodyName
        {
            get
            {
                return goodyName;
            }
            set
            {
                // An unchanged name returns early; a changed one also fires DocumentHeaderUpdate,
                // as do the marking fields above.
                if (goodyName == value) return;
                goodyName = value;
                OnPropertyChanged("GoodyName");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Заполнено ли название завода-производителя
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsGoodyNameFilled { get { return !string.IsNullOrEmpty(GoodyName); } }

        /// <summary>
        /// Дата окончания срока действия сертификата соответствия
        /// </summary>
        public DateTime? CSLimitDate
        {
            get
            {
                return csLimitDate;
            }
            set
            {
                // Lifted nullable comparison: null equals null, and null never equals a date, so
                // clearing a set date or setting a cleared one always proceeds.
                if (csLimitDate == value) return;
                csLimitDate = value;
                OnPropertyChanged("CSLimitDate");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Стоимость переработки продукции
        /// </summary>
        public decimal? ProcessingProductsCost
        {
            get
            {
                return processingProductsCost;
            }
            set
            {
                // The guard returns when both values are null or their decimal values are equal.
                // It compares the raw incoming value with the stored value, which was normalized
                // on entry. So an input that differs only before RoundNormalize(2) still passes
                // the guard and raises the notifications again.
                if ((processingProductsCost == value) ||
                    ((processingProductsCost != null && value != null) && (processingProductsCost.Value == value.Value))) return;
                // Null is stored as null; any other value is stored after RoundNormalize(2), never
                // raw.
                processingProductsCost = value == null
                                       ? value
                                       : value.Value.RoundNormalize(2);
                OnPropertyChanged("ProcessingProductsCost");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Серия (ДНАТ)
        /// </summary>
        public string ExciseSeries
        {
            get
            {
                return exciseSeries;
            }
            set
            {
                // Unlike the marking fields, the three excise strings raise only their own
                // notification and never call DocumentHeaderUpdate.
                if (exciseSeries == value) return;
                exciseSeries = value;
                OnPropertyChanged("ExciseSeries");

            }
        }

        /// <summary>
        /// Начальный номер(ДНАТ)
        /// </summary>
        public string ExciseFirstNumber
        {
            get
            {
                return exciseFirstNumber;
            }
            set
            {
                if (exciseFirstNumber == value) return;
                exciseFirstNumber = value;
                OnPropertyChanged("ExciseFirstNumber");

            }
        }

        /// <summary>
        /// Конечный номер(ДНАТ)
        /// </summary>
        public string ExciseLastNumber
        {
            get
            {
                return exciseLastNumber;
            }
            set
            {
                if (exciseLastNumber == value) return;
                exciseLastNumber = value;
                OnPropertyChanged("ExciseLastNumber");

            }
        }

        /// <summary>
        /// Номер части крупногабаритного товара (для МДП)
        /// </summary>
        public int? MdpPartNumber
        {
            // Backing field for the MDP part number; null means no part number is set.
            get { return mdpPartNumber; }
            set
            {
                // Nullable int equality: null equals null, and any number differs from null. Like
                // the excise fields, this raises no DocumentHeaderUpdate.
                if (mdpPartNumber == value) return;
                mdpPartNumber = value;
                OnPropertyChanged("MdpPartNumber");
            }
        }

        /// <summary>
        /// Set признаков полей товара,не участвующих в процессе группировки
        /// </summary>
        [NotMapped, XmlIgnore]
        public HashSet<string> UnmatchedFieldsGroupingSet { get; private set; }

        /// <summary>
        /// Признаки полей товара,не участвующих в процессе группировки
        /// </summary>
        [NotMapped, XmlIgnore]
        public GroupingFieldMask UnmatchedFieldsGrouping
        {
            // The set mirrors the mask and is rebuilt only through this setter, never when the
            // mask field changes any other way.
            get { return unmatchedFieldsGrouping; }
            set
            {
                // The mask is compared with ==; assigning the current mask leaves both the set and
                // the notifications untouched.
                if (unmatchedFieldsGrouping == value)
                    return;

                unmatchedFieldsGrouping = value;

                // The set stays null until the first change to the mask. After that it is cleared
                // and refilled in place, so code holding the set reference sees the new content.
                if (UnmatchedFieldsGroupingSet == null)
                    UnmatchedFieldsGroupingSet = new HashSet<string>();
                else UnmatchedFieldsGroupingSet.Clear();

                // The set is filled from the mask's ToString text split on commas, with each piece
                // trimmed. When that text holds several comma-separated names, as .NET produces
                // for a flags enum with several bits, each name becomes one entry; otherwise the
                // whole text is a single entry.
                foreach (var caption in value.ToString().Split(','))
                    UnmatchedFieldsGroupingSet.Add(caption.Trim());

                // The set notification is raised before the mask notification, so mask listeners
                // that read the set find it already rebuilt.
                OnPropertyChanged("UnmatchedFieldsGroupingSet");
                OnPropertyChanged("UnmatchedFieldsGrouping");
            }
        }

        #region Информация о проведении платежа
        /// <summary>
        /// Стоимость единицы товара с НДС
        /// </summary>
        [NotMapped]
        public decimal? CostPriceWithNDS
        {
            get
            {
                // Missing parts count as 0, so this value is never null. Example: InvoiceCostNat
                // 100 and PaymentNDS null give 100; with PaymentNDS 20 the result is 120.
                return (InvoiceCostNat ?? 0) + (PaymentNDS ?? 0);
            }
        }

        /// <summary>
        /// Стоимость единицы товара без НДС
        /// </summary>
        [NotMapped]
        public decimal? CostPriceWithoutNDS
        {
            get
            {
                // A null InvoiceCostNat reads as 0, so this property never returns null either.
                return InvoiceCostNat ?? 0;
            }
        }

        /// <summary>
        /// Цена единицы товара с НДС
        /// </summary>
        [XmlIgnore]
        public decimal? CostPriceOnUnit
        {
            get
            {
                // Null is returned when there is no transport quantity, when the quantity is zero
                // (which avoids a divide-by-zero), or when CostPriceWithNDS is null.
                if (QtyTransp == null ||
                    QtyTransp == 0 ||
                    CostPriceWithNDS == null)
                {
                    return null;
                }

                // Example: CostPriceWithNDS 120 and QtyTransp 4 give 30, which is then passed
                // through RoundNormalize(2).
                return (CostPriceWithNDS.Value / QtyTransp.Value).RoundNormalize(2);
            }
        }

        /// <summary>
        /// Цена за единицу товара без НДС 
        /// </summary>
        [XmlIgnore]
        public decimal PricePerUnit
        {
            get
            {
                // Unlike CostPriceOnUnit, this returns 0, not null, when the quantity is missing
                // or zero. It also checks InvoiceCostNat directly instead of substituting 0 for a
                // missing value.
                if (!QtyTransp.HasValue || QtyTransp.Value == 0 || !InvoiceCostNat.HasValue)
                {
                    return 0;
                }

                // Example: InvoiceCostNat 100 and QtyTransp 3 give 33.333…, which is then passed
                // through RoundNormalize(2).
                return (InvoiceCostNat.Value / QtyTransp.Value).RoundNormalize(2);
            }
        }
        #endregion

        #region Для отмены списания

        /// <summary>
        /// Допустимо ли создание товара ФС
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool AllowFSDetailProduct { get; set; }

        /// <summary>
        /// Backing field for FSDetailEnabled. It is neither mapped nor serialized, so it holds only
        /// in-memory state.
        /// </summary>
        private bool fsDetailEnabled;

        /// <summary>
        /// Является ли товар ФС
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool FSDetailEnabled
        {
            get { return fsDetailEnabled; }
            set
            {
                // The equality guard suppresses repeated notifications when the flag is set to its
                // current value.
                if (fsDetailEnabled == value) return;

                fsDetailEnabled = value;
                // Raised through OnPropertyChangedWithoutState instead of OnPropertyChanged, and
                // with no DocumentHeaderUpdate, unlike the stored product fields.
                OnPropertyChangedWithoutState("FSDetailEnabled");
            }
        }

        /// <summary>
        /// Допустимо ли создание товара ФС c атрибутом "Выделен/Не выделен"
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool AllowEnabledFSDetailProduct { get; set; }

        /// <summary>
        /// Ключ для отмены списаний с вложенным подготовленным товаром
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public int FSDetailKey { get; set; }

        /// <summary>
        ///  Родительский ключ для вложенного подготовленного товара
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public int? FSDetailParentKey { get; set; }
        
        /// <summary>
        /// Прошло ли проверку количество товара подготовленного товара фс
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsFSValidQtyAfterWriteOff
        {
            get
            {
                // The backing field is read directly, and a null quantity counts as 0, so only a
                // negative remaining quantity fails. Example: -1 gives false, while null or 0
                // gives true.
                if ((qtyAfterWriteOff ?? 0) < 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Прошло ли проверку нетто товара подготовленного товара фс
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsFSValidNettoAfterWriteOff
        {
            get
            {
                // A null net weight counts as 0, as the quantity does in the next checks.
                var netto = (nettoAfterWriteOff ?? 0);
                if (netto < 0) return false;
                // A nonzero net weight with a zero or null remaining quantity fails. Example:
                // quantity 0 with net 5 gives false, quantity 0 with net 0 gives true, and
                // quantity 2 with net 5 gives true.
                if ((qtyAfterWriteOff ?? 0) == 0 && netto != 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Прошло ли проверку тамож. стоимость товара подготовленного товара фс
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsFSValidCustomsCostAfterWriteOff
        {
            get
            {
                // A null customs cost counts as 0.
                var customsCost = (customsCostAfterWriteOff ?? 0);

                // A negative customs cost after write-off always fails, whatever the quantity.
                if (customsCost < 0) return false;

                // As with net weight, a cost must be 0 when no quantity remains. Example: quantity
                // null with cost 10 gives false.
                if ((qtyAfterWriteOff ?? 0) == 0 && customsCost != 0) return false;

                return true;
            }
        }

        /// <summary>
        /// Обозначение кода структурного дерева ТНВЭД элемента класса <see cref="Product"/>
        /// (="" - запись структурного дерева ТНВЭД отсутствует, 
        /// иначе - обозначение записи из классификатора).
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public string TnvedTreeDescription
        {
            get
            {
                // Without a tree element, the result is the empty string rather than null;
                // otherwise it is the element's Name as stored.
                if (TnvedTree != null)
                    return TnvedTree.Name;

                return "";
            }
        }

        #endregion

        /// <summary>
        /// Вызвать изменение свойства "Идентификатор ФС" без запроса нового списания
        /// </summary>
        public void InvokeFSIdentfierPropertyChange()
        {
            // The string must match the property name exactly for bound listeners to react. It
            // goes through the without-state path, as FSDetailEnabled does.
            OnPropertyChangedWithoutState("FSIdentifier");
        }

        /// <summary>
        /// Вызвать изменение свойства "Артикул упаковочного листа" без запроса нового списания
        /// </summary>
        public void InvokeArticleDTPropertyChange()
        {
            // Uses the same without-state notification path, with the ArticleDT property name
            // given as a literal.
            OnPropertyChangedWithoutState("ArticleDT");
        }

        /// <summary>
        /// Обновить текущий экземпляр по заданному
        /// </summary>
        public void Assign(Product entity)
        {
            // Each assignment goes through the property setter, so every field's equality guard,
            // notifications and any DocumentHeaderUpdate run one by one. ID and State are not
            // copied here; Clone sets them separately.
            IsVirtual = entity.IsVirtual;
            KeyId = entity.KeyId;
            ParentKeyId = entity.ParentKeyId;
            OrderView = entity.OrderView;
            Name = entity.Name;
            Manufacturer = entity.Manufacturer;
            Article = entity.Article;
            OldIdentifier = entity.OldIdentifier;
            ArticleDT = entity.ArticleDT;
            Cost = entity.Cost;
            Brand = entity.Brand;
            Model = entity.Model;
            InvoiceCost = entity.InvoiceCost;
            Netto = entity.Netto;
            QtyTransp = entity.QtyTransp;
            GroupAttr = entity.GroupAttr;
            NettoWp = entity.NettoWp;
            Brutto = entity.Brutto;
            IsPacking = entity.IsPacking;
            PackCount = entity.PackCount;
            PackCountPart = entity.PackCountPart;
            PackDescription = entity.PackDescription;
            IndivPackCount = entity.IndivPackCount;
            SerialNum = entity.SerialNum;
            Trademark = entity.Trademark;
            Gost = entity.Gost;
            Grade = entity.Grade;
            Grades4403 = entity.Grades4403;
            KindOfWood = entity.KindOfWood;
            ReleaseDate = entity.ReleaseDate;
            Dimension = entity.Dimension;
            DimensionsLength = entity.DimensionsLength;
            DimensionsWidth = entity.DimensionsWidth;
            DimensionsHeight = entity.DimensionsHeight;
            DimensionsUnit = entity.DimensionsUnit;
            TraceableGoodsQty = entity.TraceableGoodsQty;
            TraceableGoodsUnit = entity.TraceableGoodsUnit;
            YearOfConstruct = entity.YearOfConstruct;
            EngineVolume = entity.EngineVolume;
            VinCode = entity.VinCode;
            BodyNumber = entity.BodyNumber;
            EngineNumber = entity.EngineNumber;
            ChassisNumber = entity.ChassisNumber;
            CabinNumber = entity.CabinNumber;
            EnergyType = entity.EnergyType;
            EnergyValue = entity.EnergyValue;
            EnergyEdIzm = entity.EnergyEdIzm;
            Mileage = entity.Mileage;
            MileageUnit = entity.MileageUnit;
            CarryingCapacity = entity.CarryingCapacity;
            CarryingCapacityUnit = entity.CarryingCapacityUnit;
            Position = entity.Position;
            ModelAutomobile = entity.ModelAutomobile;
            Country = entity.Country;
            Currency = entity.Currency;
            InvCurrency = entity.InvCurrency;
            GtdRegime = entity.GtdRegime;
            IndivPack = entity.IndivPack;
            PackingView = entity.PackingView;
            CodePack = entity.CodePack;
            PreferenceExcice = entity.PreferenceExcice;
            PreferenceNds = entity.PreferenceNds;
            PreferenceDuty = entity.PreferenceDuty;
            PreferenceSbor = entity.PreferenceSbor;
            Supplier = entity.Supplier;
            TnvedTree = entity.TnvedTree;
            TnvedDopCode = entity.TnvedDopCode;
            TnvedCode = entity.TnvedCode;
            IntellectPropertySign = entity.IntellectPropertySign;
            DopCode = entity.DopCode;
            RestrictionSign = entity.RestrictionSign;
            Unit = entity.Unit;
            TnvedUnit = entity.TnvedUnit;
            PhysicalQtyUnit1 = entity.PhysicalQtyUnit1;
            PhysicalQtyUnit2 = entity.PhysicalQtyUnit2;
            PhysicalQty1 = entity.PhysicalQty1;
            PhysicalQty2 = entity.PhysicalQty2;
            ProductCatalogRef = entity.ProductCatalogRef;
            CountDocuments = entity.CountDocuments;
            MNR = entity.MNR;
            IsExistsInNomenclature = entity.IsExistsInNomenclature;
            ReceiptType = entity.ReceiptType;
            G13a = entity.G13a;
            G13b = entity.G13b;
            G14a = entity.G14a;
            G14b = entity.G14b;
            G14v = entity.G14v;
            G14g = entity.G14g;
            G15 = entity.G15;
            G16 = entity.G16;
            G17 = entity.G17;
            G18 = entity.G18;
            G19 = entity.G19;
            G21 = entity.G21;
            G22 = entity.G22;
            G23 = entity.G23;
            InvoiceNumber = entity.InvoiceNumber;
            InvoiceDate = entity.InvoiceDate;
            PalletePack = entity.PalletePack;
            PalleteQuantity = entity.PalleteQuantity;
            PalleteDescription = entity.PalleteDescription;
            IsWarning = entity.IsWarning;
            TariffRateAttribute = entity.TariffRateAttribute;
            MadeInKaz = entity.MadeInKaz;
            RegNoOIS = entity.RegNoOIS;
            TransportMark = entity.TransportMark;
            CarCost = entity.CarCost;
            CarCostCurrency = entity.CarCostCurrency;
            AddExpenses1 = entity.AddExpenses1;
            AddExpenses2 = entity.AddExpenses2;
            AddExpenses3 = entity.AddExpenses3;
            AddExpenses4 = entity.AddExpenses4;
            AddExpenses5 = entity.AddExpenses5;
            AddExpenses6 = entity.AddExpenses6;
            AddExpenses7 = entity.AddExpenses7;
            AddExpenses8 = entity.AddExpenses8;
            AddExpenses9 = entity.AddExpenses9;
            AddExpenses10 = entity.AddExpenses10;
            DTGoodsNumeric = entity.DTGoodsNumeric;
            DTListNumeric = entity.DTListNumeric;
            IdentifierG31 = entity.IdentifierG31;
            CustomsCost = entity.CustomsCost;
            G44ContractName = entity.G44ContractName;
            G44ContractDate = entity.G44ContractDate;
            G44InvoiceName = entity.G44InvoiceName;
            G44InvoiceDate = entity.G44InvoiceDate;
            Sbor = entity.Sbor;
            ProductTypeInt = entity.ProductTypeInt;
            Contractor = entity.Contractor;
            QtyWriteOff = entity.QtyWriteOff;
            RateWriteOff = entity.RateWriteOff;
            QtyDefect = entity.QtyDefect;
            ReceiptNumDT = entity.ReceiptNumDT;
            TotalInvoicePrice = entity.TotalInvoicePrice;
            ReceiptTotalCustomsCost = entity.ReceiptTotalCustomsCost;
            CurrencyRate = entity.CurrencyRate;
            PriceWriteOff = entity.PriceWriteOff;
            CustomsCostWriteOff = entity.CustomsCostWriteOff;
            ReceiptTotalBrutto = entity.ReceiptTotalBrutto;
            ReceiptTotalNetto = entity.ReceiptTotalNetto;
            WeightWriteOff = entity.WeightWriteOff;
            NumPT = entity.NumPT;
            DatePT = entity.DatePT;
            RemainTotalQty = entity.RemainTotalQty;
            RemainDetailQty = entity.RemainDetailQty;
            MnrAstana = entity.MnrAstana;
            BruttoWriteOff = entity.BruttoWriteOff;
            DutyRate = entity.DutyRate;
            DutySum = entity.DutySum;
            AntidempingRate = entity.AntidempingRate;
            AntidempingSum = entity.AntidempingSum;
            NDSRate = entity.NDSRate;
            NDSSum = entity.NDSSum;
            Procedure = entity.Procedure;
            NumDogovor = entity.NumDogovor;
            Doc1 = entity.Doc1;
            DocumentNumber1 = entity.DocumentNumber1;
            DocumentDate1 = entity.DocumentDate1;
            DocumentStartDate1 = entity.DocumentStartDate1;
            DocumentStopDate1 = entity.DocumentStopDate1;
            DocumentPresentingDate1 = entity.DocumentPresentingDate1;
            Doc2 = entity.Doc2;
            DocumentNumber2 = entity.DocumentNumber2;
            DocumentDate2 = entity.DocumentDate2;
            DocumentStartDate2 = entity.DocumentStartDate2;
            DocumentStopDate2 = entity.DocumentStopDate2;
            DocumentPresentingDate2 = entity.DocumentPresentingDate2;
            Doc3 = entity.Doc3;
            DocumentNumber3 = entity.DocumentNumber3;
            DocumentDate3 = entity.DocumentDate3;
            DocumentStartDate3 = entity.DocumentStartDate3;
            DocumentStopDate3 = entity.DocumentStopDate3;
            DocumentPresentingDate3 = entity.DocumentPresentingDate3;
            Doc4 = entity.Doc4;
            DocumentNumber4 = entity.DocumentNumber4;
            DocumentDate4 = entity.DocumentDate4;
            DocumentStartDate4 = entity.DocumentStartDate4;
            DocumentStopDate4 = entity.DocumentStopDate4;
            DocumentPresentingDate4 = entity.DocumentPresentingDate4;
            Doc5 = entity.Doc5;
            DocumentNumber5 = entity.DocumentNumber5;
            DocumentDate5 = entity.DocumentDate5;
            DocumentStartDate5 = entity.DocumentStartDate5;
            DocumentStopDate5 = entity.DocumentStopDate5;
            DocumentPresentingDate5 = entity.DocumentPresentingDate5;
            Doc6 = entity.Doc6;
            DocumentNumber6 = entity.DocumentNumber6;
            DocumentDate6 = entity.DocumentDate6;
            DocumentStartDate6 = entity.DocumentStartDate6;
            DocumentStopDate6 = entity.DocumentStopDate6;
            DocumentPresentingDate6 = entity.DocumentPresentingDate6;
            Doc7 = entity.Doc7;
            DocumentNumber7 = entity.DocumentNumber7;
            DocumentDate7 = entity.DocumentDate7;
            DocumentStartDate7 = entity.DocumentStartDate7;
            DocumentStopDate7 = entity.DocumentStopDate7;
            DocumentPresentingDate7 = entity.DocumentPresentingDate7;
            Doc8 = entity.Doc8;
            DocumentNumber8 = entity.DocumentNumber8;
            DocumentDate8 = entity.DocumentDate8;
            DocumentStartDate8 = entity.DocumentStartDate8;
            DocumentStopDate8 = entity.DocumentStopDate8;
            DocumentPresentingDate8 = entity.DocumentPresentingDate8;
            Doc9 = entity.Doc9;
            DocumentNumber9 = entity.DocumentNumber9;
            DocumentDate9 = entity.DocumentDate9;
            DocumentStartDate9 = entity.DocumentStartDate9;
            DocumentStopDate9 = entity.DocumentStopDate9;
            DocumentPresentingDate9 = entity.DocumentPresentingDate9;
            Doc10 = entity.Doc10;
            DocumentNumber10 = entity.DocumentNumber10;
            DocumentDate10 = entity.DocumentDate10;
            DocumentStartDate10 = entity.DocumentStartDate10;
            DocumentStopDate10 = entity.DocumentStopDate10;
            DocumentPresentingDate10 = entity.DocumentPresentingDate10;
            DocumentCountry1 = entity.DocumentCountry1;
            DocumentCountry2 = entity.DocumentCountry2;
            DocumentCountry3 = entity.DocumentCountry3;
            DocumentCountry4 = entity.DocumentCountry4;
            DocumentCountry5 = entity.DocumentCountry5;
            DocumentCountry6 = entity.DocumentCountry6;
            DocumentCountry7 = entity.DocumentCountry7;
            DocumentCountry8 = entity.DocumentCountry8;
            DocumentCountry9 = entity.DocumentCountry9;
            DocumentCountry10 = entity.DocumentCountry10;
            G40DocID = entity.G40DocID;
            G40NumDT = entity.G40NumDT;
            G40NumProduct = entity.G40NumProduct;
            G40NettoWriteOff = entity.G40NettoWriteOff;
            G40Netto = entity.G40Netto;
            G40Qty = entity.G40Qty;
            G40Unit = entity.G40Unit;
            G40Country = entity.G40Country;
            G40Tnved = entity.G40Tnved;
            FSProcedure = entity.FSProcedure;
            FSNumDT = entity.FSNumDT;
            FSDateDT = entity.FSDateDT;
            FSGoodyNum = entity.FSGoodyNum;
            FSIdentifier = entity.FSIdentifier;
            // Here the isEquipment field is written directly from the source's IsEquipment,
            // bypassing the setter, so no notification is raised for it.
            isEquipment = entity.IsEquipment;
            QtyRemainder = entity.QtyRemainder;
            QtyAfterWriteOff = entity.QtyAfterWriteOff;
            NettoRemainder = entity.NettoRemainder;
            NettoAfterWriteOff = entity.NettoAfterWriteOff;
            CustomsCostRemainder = entity.CustomsCostRemainder;
            CustomsCostAfterWriteOff = entity.CustomsCostAfterWriteOff;
            NettoPrevDT = entity.NettoPrevDT;
            BruttoPrevDT = entity.BruttoPrevDT;
            CustomsCostPrevDT = entity.CustomsCostPrevDT;
            FSDateWriteOff = entity.FSDateWriteOff;
            FSNumStatement = entity.FSNumStatement;
            OrderNum = entity.OrderNum;
            NumPrevDT = entity.NumPrevDT;
            ProcPrevDT = entity.ProcPrevDT;
            SborPrevDT = entity.SborPrevDT;
            CalcInG47 = entity.CalcInG47;
            BruttoRemainder = entity.BruttoRemainder;
            InvoiceCostRemainder = entity.InvoiceCostRemainder;
            BruttoAfterWriteOff = entity.BruttoAfterWriteOff;
            InvoiceCostAfterWriteOff = entity.InvoiceCostAfterWriteOff;
            ReceiptNumDTExists = entity.ReceiptNumDTExists;
            ReceiptIdentifierExists = entity.ReceiptIdentifierExists;
            ConteinerNumber = entity.ConteinerNumber;
            ShortName = entity.ShortName;
            ReceiptName = entity.ReceiptName;
            InvoiceCostNat = entity.InvoiceCostNat;
            RateNDS = entity.RateNDS;
            PaymentNDS = entity.PaymentNDS;
            // OS is copied through its property, but OSBind's notification is not raised here,
            // since only the OSBind setter raises it.
            OS = entity.OS;
            Consignor = entity.Consignor;
            ConsignorRegion = entity.ConsignorRegion;
            ConsignorCity = entity.ConsignorCity;
            ConsignorStreetHouse = entity.ConsignorStreetHouse;
            Consignee = entity.Consignee;
            ConsigneeCountry = entity.ConsigneeCountry;
            ConsigneeRegion = entity.ConsigneeRegion;
            ConsigneeCity = entity.ConsigneeCity;
            ConsigneeStreetHouse = entity.ConsigneeStreetHouse;

            // Each container is cloned, so the two products never share container objects.
            // Containers on the source must not be null, because Select throws on a null source.
            SetContainers(entity.Containers.Select(c => c.Clone()).ToList());

            // The fields held in this partial are copied after the containers, so their
            // DocumentHeaderUpdate calls run with the containers already replaced.
            MarkingCodes = entity.MarkingCodes;                        
            Gtin = entity.Gtin;
            Ntin = entity.Ntin;
            GoodyName = entity.GoodyName;
            CarIdNumber = entity.CarIdNumber;
            CSLimitDate = entity.CSLimitDate;
            ProcessingProductsCost = entity.ProcessingProductsCost;
            ExciseSeries = entity.ExciseSeries;
            ExciseFirstNumber = entity.ExciseFirstNumber;
            ExciseLastNumber = entity.ExciseLastNumber;
            MdpPartNumber = entity.MdpPartNumber;
            TnvedUnitQty = entity.TnvedUnitQty;

            // User-field data flows from the source's UserFieldsObject into this instance's
            // object, and only after all ordinary fields have been set.
            UserFieldsHelper.CopyData(entity.UserFieldsObject, UserFieldsObject);
        }

        /// <summary>
        /// Обновить текущий экземпляр по заданному
        /// </summary>
        public void Assign(ProductCatalog entity)
        {
            //Название
            Name = entity.Name;

            //Название производителя
            Manufacturer = entity.Manufacturer;

            //Артикул(модель-деталь)
            Article = entity.Article;

            //Артикул упаковочного листа
            ArticleDT = entity.ArticleDT;

            //Наименование фирмы
            Brand = entity.Brand;

            //Модель
            Model = entity.Model;

            //Торговая марка
            Trademark = entity.Trademark;

            //Код ТНВЭД
            TnvedTree = entity.TnvedTree;

            //Дополнительный код ТНВЭД
            TnvedDopCode = entity.TnvedDopCode;

            //ТН ВЭД
            TnvedCode = entity.TnvedCode;

            //Дополнительный код
            DopCode = entity.DopCode;

            //Единица измерения ТНВЭД
            TnvedUnit = entity.TnvedUnit;

            //Кол-во документов на странице
            CountDocuments = entity.CountDocuments;

            //Название завода-производителя
            GoodyName = entity.GoodyName;

            // Only the descriptive catalog fields above are copied; quantities, costs, documents
            // and other write-off data keep their current values. User fields are then copied from
            // the catalog entry into this product.
            UserFieldsHelper.CopyData(entity.UserFieldsObject, UserFieldsObject);
        }

        /// <summary>
        /// Создать копию
        /// </summary>
        public Product Clone()
        {
            // The new instance starts with default values, and Assign then overwrites them with
            // this product's data through the setters.
            Product result = new Product();
            result.Assign(this);
            // ID is copied after Assign because Assign never touches it, so the clone reports the
            // same ID as the source.
            result.ID = ID;
            // State is assigned last, after every setter Assign invoked, so the clone ends with
            // the source's State value whatever those setters did. Reference members other than
            // containers, such as TnvedTree, are shared with the source rather than copied.
            result.State = State;
            return result;
        }
    }
}
