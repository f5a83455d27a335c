/*
 * Holds one product line of a document as a change-tracking entity, with customs, packing, vehicle
 * and measurement details. Each plain value setter follows one sequence: it returns early when the
 * new value equals the stored one, stores the value (for some decimals after RoundNormalize),
 * raises a change notification under the property's name, and then calls DocumentHeaderUpdate.
 * Properties that hold catalog objects (units, currencies, country) are kept out of XML and out of
 * database mapping, and only persist through the matching ID property, which their setters assign.
 * DocHeader links the line to its header and copies the header's ID into DocumentId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using Unit = DALRETRO.Domain.Models.Catalogs.Unit;

namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// Товара
    /// </summary>
    public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
    {

        /// <summary>
        /// Computed on every read from ProductType and qtyTransp, so it has no setter and is
        /// neither serialized to XML nor stored in the database.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsQtyTranspValid
        {
            get
            {
                // Only SimpleProduct and SubProduct need a transport quantity; for a
                // SimpleProduct, null gives false, 0 gives false, and 5 or -1 give true, while any
                // other product type gives true even when qtyTransp is null.
                return (ProductType != ProductType.SimpleProduct && ProductType != ProductType.SubProduct) ||
                       (qtyTransp.HasValue && qtyTransp.Value != decimal.Zero);
            }
        }

        /// <summary>
        /// Follows the common setter sequence, so assigning the same Guid again, or null over null,
        /// raises nothing and does not touch the header.
        /// </summary>
        public Guid? QtyTranspUnitId
        {
            get { return qtyTranspUnitId; }
            set
            {
                // Nullable equality is lifted, so null == null counts as no change and returns
                // here, while null against any Guid counts as a change.
                if (qtyTranspUnitId == value) return;

                qtyTranspUnitId = value;
                // The notification goes out before DocumentHeaderUpdate, so listeners see the new
                // value before the header is updated; keep this order when adding properties.
                OnPropertyChanged("QtyTranspUnitId");
                DocumentHeaderUpdate();
            }
        }

        public string GroupAttr
        {
            get { return groupAttr; }
            set
            {
                // String == compares ordinally and is case-sensitive, so "abc" replacing "ABC"
                // counts as a change, and so does "" replacing null.
                if (groupAttr == value) return;
                groupAttr = value;
                OnPropertyChanged("GroupAttr");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Преференция по сбору
        /// </summary>
        public Guid? PrefSborId
        {
            get { return prefSborId; }
            set
            {
                if (prefSborId == value) return;
                prefSborId = value;
                OnPropertyChanged("PrefSborId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Преференция по Пошлине
        /// </summary>
        public Guid? PrefDutyId
        {
            get { return prefDutyId; }
            set
            {
                if (prefDutyId == value) return;
                prefDutyId = value;
                OnPropertyChanged("PrefDutyId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Преференция по Акцизу
        /// </summary>
        public Guid? PrefExciseId
        {
            get { return prefExciseId; }
            set
            {
                if (prefExciseId == value) return;
                prefExciseId = value;
                OnPropertyChanged("PrefExciseId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Преференция по НДС
        /// </summary>
        public Guid? PrefNdsId
        {
            get { return prefNdsId; }
            set
            {
                if (prefNdsId == value) return;
                prefNdsId = value;
                OnPropertyChanged("PrefNdsId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Код режима ГТД по умолчанию
        /// </summary>
        public Guid? GtdRegimeId
        {
            get { return gtdRegimeId; }
            set
            {
                if (gtdRegimeId == value) return;
                gtdRegimeId = value;
                OnPropertyChanged("GtdRegimeId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Валюта цены инвойса
        /// </summary>
        public Guid? InvCostCurrencyId
        {
            get { return invCostCurrencyId; }
            set
            {
                if (invCostCurrencyId == value) return;
                invCostCurrencyId = value;
                OnPropertyChanged("InvCostCurrencyId");
                DocumentHeaderUpdate();
            }
        }

        public decimal? NettoWp
        {
            get { return nettoWp; }
            set
            {
                // The early-return check compares the incoming, unnormalized value with the
                // stored, normalized one, so a value that differs only past the sixth decimal
                // still passes the check and raises the notification.
                if (nettoWp == value) return;
                // The null-conditional call keeps null as null; only a non-null weight is passed
                // to RoundNormalize with 6 decimals before storing, so the getter can return
                // something other than what was assigned.
                nettoWp = value?.RoundNormalize(6);
                OnPropertyChanged("NettoWp");
                DocumentHeaderUpdate();
            }
        }

        public decimal? Brutto
        {
            get { return brutto; }
            set
            {
                if (brutto == value) return;
                // Brutto gets the same 6-decimal normalization as NettoWp, so both weights are
                // stored at the same precision.
                brutto = value?.RoundNormalize(6);
                OnPropertyChanged("Brutto");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// признак сборный/несборный груз
        /// </summary>
        public byte? IsPacking
        {
            get { return isPacking; }
            set
            {
                // A nullable byte is used as a flag, so null, 0 and any other value are three
                // distinct states, and each transition between them counts as a change.
                if (isPacking == value) return;
                isPacking = value;
                OnPropertyChanged("IsPacking");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// кол-во грузовых мест
        /// </summary>
        public int? PackCount
        {
            get { return packCount; }
            set
            {
                // Null and 0 are different here, so clearing a count of 0 to null raises a
                // notification and calls DocumentHeaderUpdate.
                if (packCount == value) return;
                packCount = value;
                OnPropertyChanged("PackCount");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// кол-во селов
        /// </summary>
        public int? PackCountPart
        {
            get { return packCountPart; }
            set
            {
                if (packCountPart == value) return;
                packCountPart = value;
                OnPropertyChanged("PackCountPart");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// описание упаковок
        /// </summary>
        public string PackDescription
        {
            get { return packDescription; }
            set
            {
                // The description is stored exactly as given, with no trimming, so trailing spaces
                // make it a different value.
                if (packDescription == value) return;
                packDescription = value;
                OnPropertyChanged("PackDescription");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// количество отдельных упаковок
        /// </summary>
        public int? IndivPackCount
        {
            get { return indivPackCount; }
            set
            {
                if (indivPackCount == value) return;
                indivPackCount = value;
                OnPropertyChanged("IndivPackCount");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// вид отдельной упаковки
        /// </summary>
        public Guid? IndivPackId
        {
            get { return indivPackId; }
            set
            {
                if (indivPackId == value) return;
                indivPackId = value;
                OnPropertyChanged("IndivPackId");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Серийный номер
        /// </summary>
        public string SerialNum
        {
            get { return serialNum; }
            set
            {
                if (serialNum == value) return;
                serialNum = value;
                OnPropertyChanged("SerialNum");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Торговая марка
        /// </summary>
        public string Trademark
        {
            get { return trademark; }
            set
            {
                if (trademark == value) return;
                trademark = value;
                OnPropertyChanged("Trademark");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Стандарт
        /// </summary>
        public string Gost
        {
            get { return gost; }
            set
            {
                if (gost == value) return;
                gost = value;
                OnPropertyChanged("Gost");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Марка
        /// </summary>
        public string Grade
        {
            get { return grade; }
            set
            {
                if (grade == value) return;
                grade = value;
                OnPropertyChanged("Grade");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Марки 4403
        /// </summary>
        public string Grades4403
        {
            get { return grades4403; }
            set
            {
                if (grades4403 == value) return;
                grades4403 = value;
                OnPropertyChanged("Grades4403");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Порода дерева
        /// </summary>
        public string KindOfWood
        {
            get { return kindOfWood; }
            set
            {
                if (kindOfWood == value) return;
                kindOfWood = value;
                OnPropertyChanged("KindOfWood");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Дата выпуска
        /// </summary>
        public DateTime? ReleaseDate
        {
            get { return releaseDate; }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so replacing a local
                // time with a UTC time that has the same ticks returns here without storing the
                // new Kind.
                if (releaseDate == value) return;
                releaseDate = value;
                OnPropertyChanged("ReleaseDate");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Размерность
        /// </summary>
        public string Dimension
        {
            get { return dimension; }
            set
            {
                if (dimension == value) return;
                dimension = value;
                OnPropertyChanged("Dimension");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Размер длина MRN
        /// </summary>
        public decimal? DimensionsLength
        {
            get { return _dimensionsLength; }
            set
            {
                // Unlike the weights, the dimensions are stored without normalization; decimal
                // equality ignores scale, so assigning 1.00 over a stored 1.0 returns early and
                // the stored scale stays 1.0.
                if (_dimensionsLength == value) return;
                _dimensionsLength = value;
                OnPropertyChanged("DimensionsLength");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Размер ширина MRN
        /// </summary>
        public decimal? DimensionsWidth
        {
            get { return _dimensionsWidth; }
            set
            {
                if (_dimensionsWidth == value) return;
                _dimensionsWidth = value;
                OnPropertyChanged("DimensionsWidth");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Размер высота MRN
        /// </summary>
        public decimal? DimensionsHeight
        {
            get { return _dimensionsHeight; }
            set
            {
                if (_dimensionsHeight == value) return;
                _dimensionsHeight = value;
                OnPropertyChanged("DimensionsHeight");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// ID единицы измерения размера
        /// </summary>
        public Guid? DimensionsUnitID
        {
            get { return _dimensionsUnitID; }
            set
            {
                if (_dimensionsUnitID == value) return;
                _dimensionsUnitID = value;
                OnPropertyChanged("DimensionsUnitID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица из классификатора
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public IUnit DimensionsUnit
        {
            // Returns only the object last assigned through this setter; assigning
            // DimensionsUnitID directly does not change or clear it, so the object and the ID can
            // disagree.
            get { return _dimensionsUnit; }
            set
            {
                // The object is stored without an equality check or notification of its own; the
                // notifications come only from the ID and type setters called below.
                _dimensionsUnit = value;
                // The type code is copied only for a non-null unit, so assigning null clears the
                // ID but leaves DimensionsUnitSprType at its previous value.
                if (_dimensionsUnit != null)
                    DimensionsUnitSprType = (int)_dimensionsUnit.Type;
                // The type code is set before the ID, so when both change, their two notifications
                // and header updates happen in that order.
                DimensionsUnitID = _dimensionsUnit == null ? (Guid?)null : _dimensionsUnit.ID;
            }
        }

        /// <summary>
        /// Тип единицы измерения размера
        /// </summary>
        public int? DimensionsUnitSprType
        {
            get { return _dimensionsUnitSprType; }
            set
            {
                // The type code can also be set on its own, without a unit object, and is then
                // persisted independently of DimensionsUnitID.
                if (_dimensionsUnitSprType == value) return;
                _dimensionsUnitSprType = value;
                OnPropertyChanged("DimensionsUnitSprType");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Количество товар, подлежащего
        /// </summary>
        public decimal? TraceableGoodsQty
        {
            get { return _traceableGoodsQty; }
            set
            {
                if (_traceableGoodsQty == value) return;
                // The quantity is stored as given, with no normalization, unlike PhysicalQty1 and
                // PhysicalQty2.
                _traceableGoodsQty = value;
                OnPropertyChanged("TraceableGoodsQty");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// ID единицы измерения товара, подлежащего
        /// </summary>
        public Guid? TraceableGoodsUnitID
        {
            get { return _traceableGoodsUnitID; }
            set
            {
                if (_traceableGoodsUnitID == value) return;
                _traceableGoodsUnitID = value;
                OnPropertyChanged("TraceableGoodsUnitID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица из классификатора
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public IUnit TraceableGoodsUnit
        {
            // Returns only the object last assigned here; setting TraceableGoodsUnitID directly
            // leaves it unchanged.
            get { return _traceableGoodsUnit; }
            set
            {
                _traceableGoodsUnit = value;
                // Just as with DimensionsUnit, a null unit keeps the old TraceableGoodsUnitSprType
                // while TraceableGoodsUnitID becomes null.
                if (_traceableGoodsUnit != null)
                    TraceableGoodsUnitSprType = (int)_traceableGoodsUnit.Type;
                // Notifications and header updates for this unit come only through the
                // TraceableGoodsUnitSprType and TraceableGoodsUnitID setters, never from this
                // setter itself.
                TraceableGoodsUnitID = _traceableGoodsUnit == null ? (Guid?)null : _traceableGoodsUnit.ID;
            }
        }

        /// <summary>
        /// Тип единицы измерения товара, подлежащего
        /// </summary>
        public int? TraceableGoodsUnitSprType
        {
            get { return _traceableGoodsUnitSprType; }
            set
            {
                if (_traceableGoodsUnitSprType == value) return;
                _traceableGoodsUnitSprType = value;
                OnPropertyChanged("TraceableGoodsUnitSprType");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Год выпуска
        /// </summary>
        public DateTime? YearOfConstruct
        {
            get { return yearOfConstruct; }
            set
            {
                if (yearOfConstruct == value) return;
                // A full DateTime is stored even though only the year is described, and equality
                // compares the whole value, so two dates in the same year still count as a change.
                yearOfConstruct = value;
                OnPropertyChanged("YearOfConstruct");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Объем двигателя
        /// </summary>
        public decimal? EngineVolume
        {
            get { return engineVolume; }
            set
            {
                // The engine volume keeps whatever precision it is given; no RoundNormalize is
                // applied.
                if (engineVolume == value) return;
                engineVolume = value;
                OnPropertyChanged("EngineVolume");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// VIN
        /// </summary>
        public string VinCode
        {
            get { return vinCode; }
            set
            {
                if (vinCode == value) return;
                vinCode = value;
                OnPropertyChanged("VinCode");
                DocumentHeaderUpdate();
            }
        }


        /// <summary>
        /// Номер кузова
        /// </summary>
        public string BodyNumber
        {
            get { return bodyNumber; }
            set
            {
                if (bodyNumber == value) return;
                bodyNumber = value;
                OnPropertyChanged("BodyNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Номер двигателя
        /// </summary>
        public string EngineNumber
        {
            get { return engineNumber; }
            set
            {
                if (engineNumber == value) return;
                engineNumber = value;
                OnPropertyChanged("EngineNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Номер шасси
        /// </summary>
        public string ChassisNumber
        {
            get { return chassisNumber; }
            set
            {
                if (chassisNumber == value) return;
                chassisNumber = value;
                OnPropertyChanged("ChassisNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Номер кабины
        /// </summary>
        public string CabinNumber
        {
            get { return cabinNumber; }
            set
            {
                if (cabinNumber == value) return;
                cabinNumber = value;
                OnPropertyChanged("CabinNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Идентификационный номер кузова
        /// </summary>
        public string CarIdNumber
        {
            get { return carIdNumber; }
            set
            {
                if (carIdNumber == value) return;
                carIdNumber = value;
                OnPropertyChanged("CarIdNumber");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Вид энергии питания
        /// </summary>
        public string EnergyType
        {
            get { return energyType; }
            set
            {
                if (energyType == value) return;
                energyType = value;
                OnPropertyChanged("EnergyType");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Заявляемая мощность
        /// </summary>
        public decimal? EnergyValue
        {
            get { return energyValue; }
            set
            {
                if (energyValue == value) return;
                energyValue = value;
                OnPropertyChanged("EnergyValue");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица измерения мощности
        /// </summary>
        public string EnergyEdIzm
        {
            get { return energyEdIzm; }
            set
            {
                if (energyEdIzm == value) return;
                energyEdIzm = value;
                OnPropertyChanged("EnergyEdIzm");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Грузоподъемность
        /// </summary>
        public decimal? CarryingCapacity
        {
            get { return _carryingCapacity; }
            set
            {
                if (_carryingCapacity == value) return;
                _carryingCapacity = value;
                OnPropertyChanged("CarryingCapacity");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// ID единицы измерения грузоподъемности
        /// </summary>
        public Guid? CarryingCapacityUnitID
        {
            get { return _carryingCapacityUnitID; }
            set
            {
                if (_carryingCapacityUnitID == value) return;
                _carryingCapacityUnitID = value;
                OnPropertyChanged("CarryingCapacityUnitID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица грузоподъемности
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Unit CarryingCapacityUnit
        {
            get { return _carryingCapacityUnit; }
            set
            {
                // This unit has no type-code companion, so only the ID follows the object.
                _carryingCapacityUnit = value;
                // Assigning null clears CarryingCapacityUnitID through its setter, which raises a
                // notification only if an ID was set before.
                CarryingCapacityUnitID = (_carryingCapacityUnit != null) ? _carryingCapacityUnit.ID : (Guid?)null;
            }
        }

        /// <summary>
        /// Пробег
        /// </summary>
        public decimal? Mileage
        {
            get { return mileage; }
            set
            {
                if (mileage == value) return;
                mileage = value;
                OnPropertyChanged("Mileage");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// ID единицы измерения пробега
        /// </summary>
        public Guid? MileageUnitID
        {
            get { return _mileageUnitID; }
            set
            {
                if (_mileageUnitID == value) return;
                _mileageUnitID = value;
                OnPropertyChanged("MileageUnitID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица пробега
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Unit MileageUnit
        {
            get { return _mileageUnit; }
            set
            {
                // The mileage unit object is cached here and kept out of XML and the database;
                // only MileageUnitID is persisted.
                _mileageUnit = value;
                // Assigning a unit whose ID equals the current MileageUnitID raises nothing,
                // because that setter returns early on equal values.
                MileageUnitID = (_mileageUnit != null) ? _mileageUnit.ID : (Guid?)null;
            }
        }

        /// <summary>
        /// Модель автомобиля
        /// </summary>
        public string ModelAutomobile
        {
            get { return modelAutomoile; }
            set
            {
                if (modelAutomoile == value) return;
                modelAutomoile = value;
                OnPropertyChanged("ModelAutomobile");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Стоимость автомобиля
        /// </summary>
        public decimal? CarCost
        {
            get { return carCost; }
            set
            {
                if (carCost == value) return;
                // The cost is normalized to 2 decimals instead of the 6 used for weights and
                // physical quantities; as with NettoWp, the early-return check uses the
                // unnormalized input.
                carCost = value?.RoundNormalize(2);
                OnPropertyChanged("CarCost");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Валюта стоимости автомобиля
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency CarCostCurrency
        {
            get { return _carCostCurrency; }
            set
            {
                // The currency object is cached only in memory, and CarCostCurrencyID carries the
                // value that is persisted and notified.
                _carCostCurrency = value;
                CarCostCurrencyID = _carCostCurrency == null ? (Guid?)null : _carCostCurrency.ID;
            }
        }

        /// <summary>
        /// ID Валюты стоимости автомобиля
        /// </summary>
        public Guid? CarCostCurrencyID
        {
            get { return _carCostCurrencyID; }
            set
            {
                if (_carCostCurrencyID == value) return;
                _carCostCurrencyID = value;
                OnPropertyChanged("CarCostCurrencyID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Код товара
        /// </summary>
        public string TnvedCode
        {
            get { return tnvedCode; }
            set
            {
                if (tnvedCode == value) return;
                tnvedCode = value;
                OnPropertyChanged("TnvedCode");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Признак подлежности интеллектуально-промышленным правам
        /// </summary>
        public string IntellectPropertySign
        {
            get { return intellectPropertySign; }
            set
            {
                if (intellectPropertySign == value) return;
                intellectPropertySign = value;
                OnPropertyChanged("IntellectPropertySign");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Дополнительная информация о товаре (графа 31)
        /// </summary>
        public string DopCode
        {
            get { return dopCode; }
            set
            {
                if (dopCode == value) return;
                dopCode = value;
                OnPropertyChanged("DopCode");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Описание ограничений (справочник 2.27)
        /// </summary>
        public string RestrictionSign
        {
            get { return restrictionSign; }
            set
            {
                if (restrictionSign == value) return;
                restrictionSign = value;
                OnPropertyChanged("RestrictionSign");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public Guid? UnitId
        {
            get { return unitId; }
            set
            {
                // The unit is held only as an ID; this part of the class has no matching object
                // property for it.
                if (unitId == value) return;
                unitId = value;
                OnPropertyChanged("UnitId");
                DocumentHeaderUpdate();
            }
        }
        /// <summary>
        /// Количество единиц первого физического измерения
        /// </summary>
        public decimal? PhysicalQty1
        {
            get { return physicalQty1; }
            set
            {
                if (physicalQty1 == value) return;
                // Normalized to 6 decimals, like NettoWp and Brutto; null stays null.
                physicalQty1 = value?.RoundNormalize(6);
                OnPropertyChanged("PhysicalQty1");
                DocumentHeaderUpdate();
            }
        }
        /// <summary>
        /// Идентификатор единицы измерения
        /// </summary>
        public Guid? PhysicalQtyUnitID1
        {
            get { return physicalQtyUnitID1; }
            set
            {
                if (physicalQtyUnitID1 == value) return;
                physicalQtyUnitID1 = value;
                OnPropertyChanged("PhysicalQtyUnitID1");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Количество единиц второго физического измерения
        /// </summary>
        public decimal? PhysicalQty2
        {
            get { return physicalQty2; }
            set
            {
                if (physicalQty2 == value) return;
                // The second quantity uses the same 6-decimal normalization, so both physical
                // quantities are stored at matching precision.
                physicalQty2 = value?.RoundNormalize(6);
                OnPropertyChanged("PhysicalQty2");
                DocumentHeaderUpdate();
            }
        }
        /// <summary>
        /// Идентификатор единицы измерения
        /// </summary>
        public Guid? PhysicalQtyUnitID2
        {
            get { return physicalQtyUnitID2; }
            set
            {
                if (physicalQtyUnitID2 == value) return;
                physicalQtyUnitID2 = value;
                OnPropertyChanged("PhysicalQtyUnitID2");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Only XmlIgnore is applied, not NotMapped, so the header stays part of the database
        /// mapping but is left out of XML.
        /// </summary>
        [XmlIgnore]
        public DocHeader DocHeader
        {
            get { return docHeader; }
            set
            {
                // The header is stored without an equality check and without any notification of
                // its own.
                docHeader = value;
                // A null header does not make DocumentId null; it sets it to Guid.Empty, because
                // DocumentId is written as a plain Guid here.
                DocumentId = docHeader != null ? docHeader.ID : Guid.Empty;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Unit PhysicalQtyUnit1
        {
            get
            {
                return physicalQtyUnit1;
            }
            set
            {
                // Storing the object and then setting the ID keeps the two aligned only when the
                // object is assigned through this property.
                physicalQtyUnit1 = value;
                // Assigning null clears PhysicalQtyUnitID1; the setter raises a notification and
                // calls DocumentHeaderUpdate only if an ID was previously set.
                PhysicalQtyUnitID1 = physicalQtyUnit1 == null ? (Guid?)null : physicalQtyUnit1.ID;
            }
        }

        [XmlIgnore]
        [NotMapped]
        public Unit PhysicalQtyUnit2
        {
            get
            {
                return physicalQtyUnit2;
            }
            set
            {
                // Works the same as PhysicalQtyUnit1 but writes PhysicalQtyUnitID2, so each
                // quantity keeps its own unit.
                physicalQtyUnit2 = value;
                PhysicalQtyUnitID2 = physicalQtyUnit2 == null ? (Guid?)null : physicalQtyUnit2.ID;
            }
        }

        /// <summary>
        /// Страна
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Country Country
        {
            get
            {
                return country;
            }
            set
            {
                // The country object is cached in memory and kept out of XML and the database.
                country = value;
                // The country is persisted only through OriginCountryId, which this setter
                // assigns: null for no country, otherwise the country's ID.
                OriginCountryId = country == null ? (Guid?)null : country.ID;
            }
        }

        /// <summary>
        /// Вид валюты
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Currency Currency
        {
            get
            {
                return currency;
            }
            set
            {
                // The currency object is stored as given; any notification depends on the
                // CostCurrencyId setter.
                currency = value;
                // Writes CostCurrencyId, the invoice-cost currency ID this object stands for,
                // rather than InvCostCurrencyId or CarCostCurrencyID, so each currency property
                // keeps its own ID.
                CostCurrencyId = currency == null ? (Guid?)null : currency.ID;
            }
        }
    }
}
