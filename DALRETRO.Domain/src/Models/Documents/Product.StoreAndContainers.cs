/*
 * Holds the customs-declaration fields of a product: the earlier declaration, write-off remainders
 * and after-write-off amounts, VAT, consignor and consignee, plus a list of containers. Each
 * setter ignores a value equal to the stored one, stores it (numbers pass through RoundNormalize),
 * raises change notifications, and in most cases calls DocumentHeaderUpdate. Containers live in
 * the private containers collection and are exposed three ways: as the ContainersJson string, as a
 * read-only live view, and as comma-joined numbers text. The containersUpdating flag suppresses
 * the notifications raised by each container during a bulk replace, so that one combined
 * notification follows it.
 */
using DALRETRO.Core;
using DALRETRO.Domain.Models.Catalogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace DALRETRO.Domain.Models.Documents
{
    public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
    {
        /// <summary>
        /// Only a real change notifies and calls DocumentHeaderUpdate. Setting the ID directly
        /// leaves the g40Country object untouched, so the two can disagree until G40Country is
        /// assigned again.
        /// </summary>
        public Guid? G40CountryID
        {
            get { return g40CountryID; }
            set
            {
                var oldValue = g40CountryID;
                var newValue = value;
                if (oldValue == newValue)
                    return;

                g40CountryID = value;
                OnPropertyChanged("G40CountryID");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// The Country object is neither mapped nor XML-serialized; its setter routes the ID
        /// through G40CountryID, so notifications depend on the ID changing. A different Country
        /// instance with the same ID raises nothing, and null clears the ID.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Country G40Country
        {
            get { return g40Country; }
            set
            {
                g40Country = value;
                G40CountryID = g40Country != null ? (Guid?)g40Country.ID : null;
            }
        }

        /// <summary>
        /// String setters use ==, an ordinal, case-sensitive comparison, so a change of letter case
        /// alone counts as a change and notifies.
        /// </summary>
        public string G40Tnved
        {
            get { return g40Tnved; }
            set
            {
                if (g40Tnved == value) return;
                g40Tnved = value;
                OnPropertyChanged("G40Tnved");
                DocumentHeaderUpdate();
            }
        }

        public byte? FSProcedure
        {
            get { return fsProcedure; }
            set
            {
                if (fsProcedure == value) return;
                fsProcedure = value;
                OnPropertyChanged("FSProcedure");
                DocumentHeaderUpdate();
            }
        }

        public string FSNumDT
        {
            get { return fsNumDT; }
            set
            {
                if (fsNumDT == value) return;
                fsNumDT = value;
                OnPropertyChanged("FSNumDT");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Nullable comparison: null to null is no change, while null to a date, or a date to null,
        /// is a change.
        /// </summary>
        public DateTime? FSDateDT
        {
            get { return fsDateDT; }
            set
            {
                var oldValue = fsDateDT;
                var newValue = value;
                if (oldValue == newValue) return;
                fsDateDT = value;
                OnPropertyChanged("FSDateDT");
                DocumentHeaderUpdate();
            }
        }

        public int? FSGoodyNum
        {
            get { return fsGoodyNum; }
            set
            {
                var oldValue = fsGoodyNum;
                var newValue = value;
                if (oldValue == newValue) return;
                fsGoodyNum = value;
                OnPropertyChanged("FSGoodyNum");
                DocumentHeaderUpdate();
            }
        }

        public string FSIdentifier
        {
            get { return fsIdentifier; }
            set
            {
                if (fsIdentifier == value) return;
                fsIdentifier = value;
                OnPropertyChanged("FSIdentifier");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Null is coerced to false before comparing, so this setter never stores null, although
        /// the type stays nullable for data loaded into the field by other means.
        /// </summary>
        public bool? IsEquipment
        {
            get { return isEquipment; }
            set
            {
                if (value == null) value = false;
                var oldValue = isEquipment;
                var newValue = value;
                if (oldValue == newValue) return;
                isEquipment = value;
                OnPropertyChanged("IsEquipment");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Quantities and weights in this file go through RoundNormalize(6), money amounts through
        /// RoundNormalize(2) and RateNDS through RoundNormalize(4).
        /// </summary>
        public decimal? QtyRemainder
        {
            get { return qtyRemainder; }
            set
            {
                var oldValue = qtyRemainder;
                var newValue = value;
                if (oldValue == newValue) return;
                // The ?. operator lets null through unchanged, so clearing the value never calls
                // RoundNormalize.
                qtyRemainder = value?.RoundNormalize(6);
                OnPropertyChanged("QtyRemainder");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Besides its own notification, this raises one for each validity flag that reads
        /// qtyAfterWriteOff, since those getters compute their results on every read and keep no
        /// stored state.
        /// </summary>
        public decimal? QtyAfterWriteOff
        {
            get { return qtyAfterWriteOff; }
            set
            {
                var oldValue = qtyAfterWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                qtyAfterWriteOff = value?.RoundNormalize(6);
                OnPropertyChanged("QtyAfterWriteOff");
                OnPropertyChanged("IsCSValidQtyAfterWriteOff");
                OnPropertyChanged("IsCSValidNettoAfterWriteOff");
                OnPropertyChanged("IsCSValidBruttoAfterWriteOff");
                OnPropertyChanged("IsCSValidInvoiceCostAfterWriteOff");
                OnPropertyChanged("IsFSValidQtyAfterWriteOff");
                OnPropertyChanged("IsFSValidNettoAfterWriteOff");
                OnPropertyChanged("IsFSValidCustomsCostAfterWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public decimal? NettoRemainder
        {
            get { return nettoRemainder; }
            set
            {
                var oldValue = nettoRemainder;
                var newValue = value;
                if (oldValue == newValue) return;
                nettoRemainder = value?.RoundNormalize(6);
                OnPropertyChanged("NettoRemainder");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Only the two flags that read netto are notified here; the other flags also depend on
        /// quantity and are covered by QtyAfterWriteOff.
        /// </summary>
        public decimal? NettoAfterWriteOff
        {
            get { return nettoAfterWriteOff; }
            set
            {
                var oldValue = nettoAfterWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                nettoAfterWriteOff = value?.RoundNormalize(6);
                OnPropertyChanged("NettoAfterWriteOff");
                OnPropertyChanged("IsCSValidNettoAfterWriteOff");
                OnPropertyChanged("IsFSValidNettoAfterWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public decimal? CustomsCostRemainder
        {
            get { return customsCostRemainder; }
            set
            {
                var oldValue = customsCostRemainder;
                var newValue = value;
                if (oldValue == newValue) return;
                customsCostRemainder = value?.RoundNormalize(2);
                OnPropertyChanged("CustomsCostRemainder");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Raises the flag that reads the customs cost after write-off, in addition to its own
        /// notification.
        /// </summary>
        public decimal? CustomsCostAfterWriteOff
        {
            get { return customsCostAfterWriteOff; }
            set
            {
                var oldValue = customsCostAfterWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                customsCostAfterWriteOff = value?.RoundNormalize(2);
                OnPropertyChanged("CustomsCostAfterWriteOff");
                OnPropertyChanged("IsFSValidCustomsCostAfterWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public decimal? NettoPrevDT
        {
            get { return nettoPrevDT; }
            set
            {
                var oldValue = nettoPrevDT;
                var newValue = value;
                if (oldValue == newValue) return;
                nettoPrevDT = value?.RoundNormalize(6);
                OnPropertyChanged("NettoPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public decimal? BruttoPrevDT
        {
            get { return bruttoPrevDT; }
            set
            {
                var oldValue = bruttoPrevDT;
                var newValue = value;
                if (oldValue == newValue) return;
                bruttoPrevDT = value?.RoundNormalize(6);
                OnPropertyChanged("BruttoPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public decimal? CustomsCostPrevDT
        {
            get { return сustomsCostPrevDT; }
            set
            {
                var oldValue = сustomsCostPrevDT;
                var newValue = value;
                if (oldValue == newValue) return;
                сustomsCostPrevDT = value?.RoundNormalize(2);
                OnPropertyChanged("CustomsCostPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public DateTime? FSDateWriteOff
        {
            get { return fsDateWriteOff; }
            set
            {
                var oldValue = fsDateWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                fsDateWriteOff = value;
                OnPropertyChanged("FSDateWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public string FSNumStatement
        {
            get { return fsNumStatement; }
            set
            {
                if (fsNumStatement == value) return;
                fsNumStatement = value;
                OnPropertyChanged("FSNumStatement");
                DocumentHeaderUpdate();
            }
        }

        public int? OrderNum
        {
            get { return orderNum; }
            set
            {
                var oldValue = orderNum;
                var newValue = value;
                if (oldValue == newValue) return;
                orderNum = value;
                OnPropertyChanged("OrderNum");
                DocumentHeaderUpdate();
            }
        }

        public string NumPrevDT
        {
            get { return numPrevDT; }
            set
            {
                if (numPrevDT == value) return;
                numPrevDT = value;
                OnPropertyChanged("NumPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public string ProcPrevDT
        {
            get { return procPrevDT; }
            set
            {
                if (procPrevDT == value) return;
                procPrevDT = value;
                OnPropertyChanged("ProcPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public decimal? SborPrevDT
        {
            get { return sborPrevDT; }
            set
            {
                var oldValue = sborPrevDT;
                var newValue = value;
                if (oldValue == newValue) return;
                sborPrevDT = value?.RoundNormalize(2);
                OnPropertyChanged("SborPrevDT");
                DocumentHeaderUpdate();
            }
        }

        public int? CalcInG47
        {
            get { return calcInG47; }
            set
            {
                var oldValue = calcInG47;
                var newValue = value;
                if (oldValue == newValue) return;
                calcInG47 = value;
                OnPropertyChanged("CalcInG47");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Same pattern as NettoRemainder: weight, six-place RoundNormalize, then notification and
        /// DocumentHeaderUpdate.
        /// </summary>
        public decimal? BruttoRemainder
        {
            get { return bruttoRemainder; }
            set
            {
                var oldValue = bruttoRemainder;
                var newValue = value;
                if (oldValue == newValue) return;
                bruttoRemainder = value?.RoundNormalize(6);
                OnPropertyChanged("BruttoRemainder");
                DocumentHeaderUpdate();
            }
        }

        public decimal? InvoiceCostRemainder
        {
            get { return invoiceCostRemainder; }
            set
            {
                var oldValue = invoiceCostRemainder;
                var newValue = value;
                if (oldValue == newValue) return;
                invoiceCostRemainder = value?.RoundNormalize(2);
                OnPropertyChanged("InvoiceCostRemainder");
                DocumentHeaderUpdate();
            }
        }

        public decimal? BruttoAfterWriteOff
        {
            get { return bruttoAfterWriteOff; }
            set
            {
                var oldValue = bruttoAfterWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                bruttoAfterWriteOff = value?.RoundNormalize(6);
                OnPropertyChanged("BruttoAfterWriteOff");
                OnPropertyChanged("IsCSValidBruttoAfterWriteOff");
                DocumentHeaderUpdate();
            }
        }

        public decimal? InvoiceCostAfterWriteOff
        {
            get { return invoiceCostAfterWriteOff; }
            set
            {
                var oldValue = invoiceCostAfterWriteOff;
                var newValue = value;
                if (oldValue == newValue) return;
                invoiceCostAfterWriteOff = value?.RoundNormalize(2);
                OnPropertyChanged("InvoiceCostAfterWriteOff");
                OnPropertyChanged("IsCSValidInvoiceCostAfterWriteOff");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Null counts as zero, so an empty quantity is valid and only a negative quantity fails.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsCSValidQtyAfterWriteOff
        {
            get
            {
                if ((qtyAfterWriteOff ?? decimal.Zero) < decimal.Zero)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Null counts as zero. Netto must not be negative and must be zero when quantity is zero:
        /// qty 0 with netto 5 gives false, qty 0 with netto 0 gives true, qty 3 with netto -1 gives
        /// false.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsCSValidNettoAfterWriteOff
        {
            get
            {
                var netto = nettoAfterWriteOff ?? decimal.Zero;
                var qty = qtyAfterWriteOff ?? decimal.Zero;
                if (netto < decimal.Zero)
                    return false;

                if (qty == decimal.Zero && netto != decimal.Zero)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Same rule as IsCSValidNettoAfterWriteOff, applied to brutto: it must not be negative and
        /// must be zero when quantity is zero.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsCSValidBruttoAfterWriteOff
        {
            get
            {
                var brutto = bruttoAfterWriteOff ?? decimal.Zero;
                var qty = qtyAfterWriteOff ?? decimal.Zero;
                if (brutto < decimal.Zero)
                    return false;

                if (qty == decimal.Zero && brutto != decimal.Zero)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Same rule applied to invoice cost: qty null with cost 10.00 gives false, because null
        /// quantity is read as zero.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsCSValidInvoiceCostAfterWriteOff
        {
            get
            {
                var invoiceCost = invoiceCostAfterWriteOff ?? decimal.Zero;
                var qty = qtyAfterWriteOff ?? decimal.Zero;
                if (invoiceCost < decimal.Zero)
                    return false;

                if (qty == decimal.Zero && invoiceCost != decimal.Zero)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Unlike IsEquipment, null is kept here as a third state distinct from false.
        /// </summary>
        public bool? ReceiptNumDTExists
        {
            get { return receiptNumDTExists; }
            set
            {
                var oldValue = receiptNumDTExists;
                var newValue = value;
                if (oldValue == newValue) return;
                receiptNumDTExists = value;
                OnPropertyChanged("ReceiptNumDTExists");
                DocumentHeaderUpdate();
            }
        }

        public bool? ReceiptIdentifierExists
        {
            get { return receiptIdentifierExists; }
            set
            {
                var oldValue = receiptIdentifierExists;
                var newValue = value;
                if (oldValue == newValue) return;
                receiptIdentifierExists = value;
                OnPropertyChanged("ReceiptIdentifierExists");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// A plain stored string; nothing in this file links it to the containers list, unlike
        /// ContainerNumber and ContainerNumbers.
        /// </summary>
        public string ConteinerNumber
        {
            get { return conteinerNumber; }
            set
            {
                if (conteinerNumber == value) return;
                conteinerNumber = value;
                OnPropertyChanged("ConteinerNumber");
                DocumentHeaderUpdate();
            }
        }

        public string ShortName
        {
            get { return shortName; }
            set
            {
                if (shortName == value) return;
                shortName = value;
                OnPropertyChanged("ShortName");
                DocumentHeaderUpdate();
            }
        }

        public string ReceiptName
        {
            get { return receiptName; }
            set
            {
                if (receiptName == value) return;
                receiptName = value;
                OnPropertyChanged("ReceiptName");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Also notifies CostPriceWithNDS and CostPriceWithoutNDS, whose values depend on this
        /// amount.
        /// </summary>
        public decimal? InvoiceCostNat
        {
            get { return invoiceCostNat; }
            set
            {
                var oldValue = invoiceCostNat;
                var newValue = value;
                if (oldValue == newValue) return;
                invoiceCostNat = value?.RoundNormalize(2);
                OnPropertyChanged("InvoiceCostNat");
                OnPropertyChanged("CostPriceWithNDS");
                OnPropertyChanged("CostPriceWithoutNDS");
                DocumentHeaderUpdate();
            }
        }

        /// <summary>
        /// Null InvoiceCost or null rate counts as zero, so the result is 0 rather than null.
        /// Example: 100.50 × 92.3456 = 9280.7328, passed through RoundNormalize(2) and then again
        /// through the InvoiceCostNat setter.
        /// </summary>
        public void CalcInvoiceCostNat(decimal? rate)
        {
            InvoiceCostNat = ((InvoiceCost ?? decimal.Zero) * (rate ?? decimal.Zero)).RoundNormalize(2);
        }

        /// <summary>
        /// CalcNDS reads this as a percentage. Setting it does not recompute PaymentNDS and does
        /// not call DocumentHeaderUpdate; to refresh the tax, set InvoiceCostNat (or call
        /// CalcInvoiceCostNat) and RateNDS first, then call CalcNDS.
        /// </summary>
        public decimal? RateNDS
        {
            get { return rateNDS; }
            set
            {
                var oldValue = rateNDS;
                var newValue = value;
                if (oldValue == newValue) return;
                rateNDS = value?.RoundNormalize(4);
                OnPropertyChanged("RateNDS");
            }
        }

        /// <summary>
        /// Divides by 100 before multiplying by the rate. Example: InvoiceCostNat 1000.00 and
        /// RateNDS 20 give 1000.00 / 100 × 20 = 200.00. A null operand counts as zero and gives 0.
        /// </summary>
        public void CalcNDS()
        {
            PaymentNDS = ((InvoiceCostNat ?? decimal.Zero) / 100.0M * (RateNDS ?? decimal.Zero)).RoundNormalize(2);
        }

        /// <summary>
        /// Notifies the two cost-price properties but does not call DocumentHeaderUpdate, unlike
        /// most setters in this file.
        /// </summary>
        public decimal? PaymentNDS
        {
            get { return paymentNDS; }
            set
            {
                var oldValue = paymentNDS;
                var newValue = value;
                if (oldValue == newValue) return;
                paymentNDS = value?.RoundNormalize(2);
                OnPropertyChanged("PaymentNDS");
                OnPropertyChanged("CostPriceWithNDS");
                OnPropertyChanged("CostPriceWithoutNDS");
            }
        }

        /// <summary>
        /// Raises only its own notification; the header is not updated.
        /// </summary>
        public bool? OS
        {
            get { return os; }
            set
            {
                var oldValue = os;
                var newValue = value;
                if (oldValue == newValue) return;
                os = value;
                OnPropertyChanged("OS");
            }
        }

        /// <summary>
        /// The consignor and consignee text fields raise only their own notification and skip
        /// DocumentHeaderUpdate; ConsigneeCountryId is the only consignee member here that calls
        /// it.
        /// </summary>
        public string Consignor
        {
            get { return consignor; }
            set
            {
                if (consignor == value) return;
                consignor = value;
                OnPropertyChanged("Consignor");
            }
        }

        public string ConsignorRegion
        {
            get { return consignorRegion; }
            set
            {
                if (consignorRegion == value) return;
                consignorRegion = value;
                OnPropertyChanged("ConsignorRegion");
            }
        }

        public string ConsignorCity
        {
            get { return consignorCity; }
            set
            {
                if (consignorCity == value) return;
                consignorCity = value;
                OnPropertyChanged("ConsignorCity");
            }
        }

        public string ConsignorStreetHouse
        {
            get { return consignorStreetHouse; }
            set
            {
                if (consignorStreetHouse == value) return;
                consignorStreetHouse = value;
                OnPropertyChanged("ConsignorStreetHouse");
            }
        }

        public string Consignee
        {
            get { return consignee; }
            set
            {
                if (consignee == value) return;
                consignee = value;
                OnPropertyChanged("Consignee");
            }
        }

        /// <summary>
        /// Works like G40Country: the object is not persisted, null clears the key, and
        /// notification follows only from a change of ID.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public Country ConsigneeCountry
        {
            get { return consigneeCountry; }
            set
            {
                consigneeCountry = value;
                ConsigneeCountryId = consigneeCountry != null ? (Guid?)consigneeCountry.ID : null;
            }
        }

        public Guid? ConsigneeCountryId
        {
            get { return consigneeCountryId; }
            set
            {
                var oldValue = consigneeCountryId;
                var newValue = value;
                if (oldValue == newValue) return;
                consigneeCountryId = value;
                OnPropertyChanged("ConsigneeCountryId");
                DocumentHeaderUpdate();
            }
        }

        public string ConsigneeRegion
        {
            get { return consigneeRegion; }
            set
            {
                if (consigneeRegion == value) return;
                consigneeRegion = value;
                OnPropertyChanged("ConsigneeRegion");
            }
        }

        public string ConsigneeCity
        {
            get { return consigneeCity; }
            set
            {
                if (consigneeCity == value) return;
                consigneeCity = value;
                OnPropertyChanged("ConsigneeCity");
            }
        }

        public string ConsigneeStreetHouse
        {
            get { return consigneeStreetHouse; }
            set
            {
                if (consigneeStreetHouse == value) return;
                consigneeStreetHouse = value;
                OnPropertyChanged("ConsigneeStreetHouse");
            }
        }

        /// <summary>
        /// The persisted form of the container list, since unlike the other container members it is
        /// neither XmlIgnore nor NotMapped. Reading serializes the live collection with
        /// containersJsonSettings; writing replaces the whole collection.
        /// </summary>
        public string ContainersJson
        {
            get
            {
                // An empty list yields an empty string, not "[]". The setter treats a blank string
                // as no containers, so an empty list still round-trips.
                if (containers.Count == 0) return string.Empty;
                return JsonConvert.SerializeObject(containers, containersJsonSettings);
            }
            set
            {
                List<ProductContainer> items = null;
                // Null, empty or whitespace input leaves items null, and SetContainers(null)
                // clears the list.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        items = JsonConvert.DeserializeObject<List<ProductContainer>>(value, containersJsonSettings);
                    }
                    catch (JsonException)
                    {
                        items = null;
                    }
                }

                SetContainers(items);
            }
        }

        [XmlIgnore]
        [NotMapped]
        public ReadOnlyObservableCollection<ProductContainer> Containers
        {
            // The wrapper is created once, on first read, and reused. It is a live view over
            // containers, so later replacements and edits show through it without a new instance.
            get { return readOnlyContainers ?? (readOnlyContainers = new ReadOnlyObservableCollection<ProductContainer>(containers)); }
        }

        [XmlIgnore]
        [NotMapped]
        public string ContainerNumbers
        {
            // Both the format of the joined text and the splitting rules belong to
            // ProductContainer.JoinNumbers and SplitNumbers.
            get { return ProductContainer.JoinNumbers(containers); }
            set
            {
                var numbers = ProductContainer.SplitNumbers(value);
                // SequenceEqual is ordered and case-sensitive. Stored A, B compared with input for
                // A, B returns early; input for a, B continues and rewrites the matching
                // container's Number to a.
                if (numbers.SequenceEqual(containers.Select(c => c.Number))) return;

                var newItems = new List<ProductContainer>();
                // Existing containers are already subscribed, so writing their Number would
                // otherwise raise OnContainersChanged once per item. The flag mutes those calls,
                // and SetContainers then raises a single notification.
                containersUpdating = true;
                try
                {
                    foreach (var number in numbers)
                    {
                        // The match ignores case, so a reused container keeps its other properties
                        // such as IsPart. Containers whose numbers are absent from the new text
                        // are dropped when SetContainers replaces the list.
                        var existing = containers.FirstOrDefault(c => string.Equals(c.Number, number, StringComparison.OrdinalIgnoreCase))
                            ?? new ProductContainer();
                        existing.Number = number;
                        newItems.Add(existing);
                    }
                }
                finally
                {
                    containersUpdating = false;
                }

                SetContainers(newItems);
            }
        }

        [XmlIgnore]
        [NotMapped]
        public int ContainerQuantity
        {
            // The count is whatever ProductContainer.Union returns for the list, not
            // Containers.Count directly.
            get { return ProductContainer.Union(containers).Count; }
        }

        [XmlIgnore]
        [NotMapped]
        [Browsable(false)]
        public string ContainerNumber
        {
            // Write-only in practice: the getter always returns an empty string, so reading it
            // never reflects the containers.
            get { return string.Empty; }
            set
            {
                // Acts only while the list is empty, so it never overwrites containers that were
                // already loaded, for example through ContainersJson.
                if (containers.Count > 0) return;
                if (string.IsNullOrWhiteSpace(value)) return;
                ContainerNumbers = value;
                // Covers the case where ContainerFullIndicator was set first: the remembered flag
                // marks the containers just created as parts.
                if (legacyIsPart)
                {
                    foreach (var container in containers)
                    {
                        container.IsPart = true;
                    }
                }
            }
        }

        [XmlIgnore]
        [NotMapped]
        [Browsable(false)]
        public bool? ContainerFullIndicator
        {
            // Write-only like ContainerNumber: the getter always returns null.
            get { return null; }
            set
            {
                // Only true has an effect; false and null are ignored, and nothing in this file
                // resets legacyIsPart.
                if (value != true) return;
                // The flag is remembered so that ContainerNumber can apply it if the numbers
                // arrive later; containers already present are marked at once. Each IsPart write
                // raises that container's PropertyChanged.
                legacyIsPart = true;
                foreach (var container in containers)
                {
                    container.IsPart = true;
                }
            }
        }

        /// <summary>
        /// Replaces the whole collection, with notifications muted until the end. This method only
        /// unsubscribes; new items are subscribed only in Containers_CollectionChanged.
        /// </summary>
        public void SetContainers(IEnumerable<ProductContainer> list)
        {
            containersUpdating = true;
            try
            {
                // Handlers are detached by hand because Clear raises a Reset event whose OldItems
                // is null, so Containers_CollectionChanged cannot detach them.
                foreach (var container in containers)
                {
                    container.PropertyChanged -= Container_PropertyChanged;
                }
                containers.Clear();
                if (list != null)
                {
                    foreach (var container in list)
                    {
                        // Null entries are skipped, so a JSON array containing null yields no
                        // empty container.
                        if (container == null) continue;
                        containers.Add(container);
                    }
                }
            }
            finally
            {
                containersUpdating = false;
            }

            // Raised once after the flag is cleared, even when the list was empty before and
            // after.
            OnContainersChanged();
        }

        /// <summary>
        /// Keeps item subscriptions in step with the collection: removed items are detached and
        /// added ones attached, so property edits on a container reach OnContainersChanged.
        /// </summary>
        private void Containers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // The explicit ProductContainer cast in foreach throws if another item type is
                // ever added.
                foreach (ProductContainer item in e.OldItems)
                {
                    item.PropertyChanged -= Container_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (ProductContainer item in e.NewItems)
                {
                    item.PropertyChanged += Container_PropertyChanged;
                }
            }

            OnContainersChanged();
        }

        /// <summary>
        /// Any property change on any container counts as a change of the list, refreshing the JSON
        /// and the derived values.
        /// </summary>
        private void Container_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnContainersChanged();
        }

        private void OnContainersChanged()
        {
            // Muted during SetContainers and the ContainerNumbers rebuild so that a bulk change
            // does not raise one notification per item.
            if (containersUpdating) return;
            // ContainersJson, the persisted member, goes through OnPropertyChanged; the derived
            // numbers and quantity use OnPropertyChangedWithoutState.
            OnPropertyChanged("ContainersJson");
            OnPropertyChangedWithoutState("ContainerNumbers");
            OnPropertyChangedWithoutState("ContainerQuantity");
            DocumentHeaderUpdate();
        }

        /// <summary>
        /// Skips blank values and removes case-insensitive duplicates, keeping the first spelling.
        /// Example: A, a, an empty value and B give "A, B".
        /// </summary>
        private string JoinContainerValues(Func<ProductContainer, string> selector)
        {
            return string.Join(", ", containers.Select(selector)
                .Where(v => !string.IsNullOrWhiteSpace(v))
                .Distinct(StringComparer.OrdinalIgnoreCase));
        }

    }
}
