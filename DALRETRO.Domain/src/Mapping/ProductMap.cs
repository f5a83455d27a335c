/*
 * Configures, through the Entity Framework 6 fluent API, how Product is stored. It makes ID the
 * key, puts the entity in table Products of schema Documents, and ties each property to a named
 * column, some with a string length cap or a decimal precision and scale. It also declares a
 * required link from each product to a DocHeader through DocumentId. The constructor only records
 * these settings. They take effect when an instance is added to a model builder's configurations
 * before the model is built, so any change here alters the mapping for every context that
 * registers it, and an existing database must have matching columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Deriving from EntityTypeConfiguration of Product lets the model builder apply every setting
    /// below as one unit for that entity. Each lambda must select a property of Product; the string
    /// beside it is the database column it reads and writes.
    /// </summary>
    public class ProductMap : EntityTypeConfiguration<Product>
    {
        /// <summary>
        /// Everything is set in this constructor and nothing is computed at run time, so the
        /// mapping is fixed once the model is built. The statements can be reordered without
        /// changing the result, because each one only adds settings for its own property.
        /// </summary>
        public ProductMap()
        {
            // Primary Key
            this.HasKey(t => t.ID);

            // Table & Column Mappings
            this.ToTable("Products", "Documents");
            // The column name is given even where it equals the property name. The database name
            // then lives in the string, not in the C# identifier, so renaming a property only
            // touches the lambda and the column keeps its name.
            this.Property(t => t.ID).HasColumnName("ID");
            // DocumentId is the property that HasForeignKey reuses at the end of the constructor.
            // The property ends in Id while the column ends in ID, a split repeated for
            // SupplierId, KeyId and other key columns below.
            this.Property(t => t.DocumentId).HasColumnName("DocumentID");
            this.Property(t => t.IsVirtual).HasColumnName("IsVirtual");
            this.Property(t => t.KeyId).HasColumnName("KeyID");
            this.Property(t => t.ParentKeyId).HasColumnName("ParentKeyID");
            this.Property(t => t.OrderView).HasColumnName("OrderView");
            // Name gets only a column name, so this map sets no length cap for it. If it is a
            // string, EF6 conventions give it an unbounded text column by default.
            this.Property(t => t.Name).HasColumnName("Name");
            // HasMaxLength sets the column size when the schema is generated. With EF6 validation
            // on save, which is on by default, it also makes SaveChanges reject a longer value
            // instead of cutting it. Here a 151-character manufacturer fails.
            this.Property(t => t.Manufacturer).HasColumnName("Manufacturer").HasMaxLength(150);
            this.Property(t => t.SupplierId).HasColumnName("SupplierID");
            this.Property(t => t.Article).HasColumnName("Article").HasMaxLength(255);
            this.Property(t => t.OldIdentifier).HasColumnName("OldIdentifier").HasMaxLength(50);
            this.Property(t => t.ArticleDT).HasColumnName("ArticleDT").HasMaxLength(50);
            this.Property(t => t.OriginCountryId).HasColumnName("OriginCountryID");
            this.Property(t => t.Cost).HasColumnName("Cost");
            this.Property(t => t.CostCurrencyId).HasColumnName("CostCurrencyID");
            this.Property(t => t.Brand).HasColumnName("Brand").HasMaxLength(50);
            this.Property(t => t.Model).HasColumnName("Model").HasMaxLength(100);
            this.Property(t => t.PackingViewId).HasColumnName("PackingViewID");
            this.Property(t => t.CodePackID).HasColumnName("CodePackID");
            // HasPrecision(20, 2) allows 20 digits in total with 2 after the point, which leaves
            // 18 before it. A value such as 1234.5678 goes to the database at scale 2, so its last
            // two fraction digits don't survive.
            this.Property(t => t.InvoiceCost).HasColumnName("InvoiceCost").HasPrecision(20, 2);
            // HasPrecision(24, 6) leaves 18 digits before the point and 6 after. A value of
            // 0.0000015 keeps only six fractional places. The same pair recurs on most quantity,
            // dimension and weight-named columns below.
            this.Property(t => t.Netto).HasColumnName("Netto").HasPrecision(24, 6);
            this.Property(t => t.QtyTransp).HasColumnName("QtyTransp").HasPrecision(24, 6);
            this.Property(t => t.QtyTranspUnitId).HasColumnName("QtyTranspUnitID");
            // GroupAttr allows up to 1000 characters, the second-largest cap in this map after
            // GoodyName at 1250.
            this.Property(t => t.GroupAttr).HasColumnName("GroupAttr").HasMaxLength(1000);
            this.Property(t => t.PrefSborId).HasColumnName("PrefSborID");
            this.Property(t => t.PrefDutyId).HasColumnName("PrefDutyID");
            this.Property(t => t.PrefExciseId).HasColumnName("PrefExciseID");
            this.Property(t => t.PrefNdsId).HasColumnName("PrefNdsID");
            this.Property(t => t.GtdRegimeId).HasColumnName("GtdRegimeID");
            this.Property(t => t.InvCostCurrencyId).HasColumnName("InvCostCurrencyID");
            this.Property(t => t.NettoWp).HasColumnName("NettoWp").HasPrecision(24, 6);
            this.Property(t => t.Brutto).HasColumnName("Brutto").HasPrecision(24, 6);
            this.Property(t => t.IsPacking).HasColumnName("IsPacking");
            this.Property(t => t.PackCount).HasColumnName("PackCount");
            this.Property(t => t.PackCountPart).HasColumnName("PackCountPart");
            this.Property(t => t.PackDescription).HasColumnName("PackDescription");
            this.Property(t => t.IndivPackCount).HasColumnName("IndivPackCount");
            this.Property(t => t.IndivPackId).HasColumnName("IndivPackID");
            this.Property(t => t.SerialNum).HasColumnName("SerialNum");
            this.Property(t => t.Trademark).HasColumnName("Trademark").HasMaxLength(250);
            this.Property(t => t.Gost).HasColumnName("Gost").HasMaxLength(50);
            this.Property(t => t.Grade).HasColumnName("Grade").HasMaxLength(50);
            this.Property(t => t.Grades4403).HasColumnName("Grades4403").HasMaxLength(30);
            this.Property(t => t.KindOfWood).HasColumnName("KindOfWood").HasMaxLength(20);
            // HasColumnType("date") gives ReleaseDate a date-only column, so any time of day is
            // dropped on save, and a value at 14:30 reads back at midnight. The other date-named
            // properties set no column type and take the EF6 default for their C# type.
            this.Property(t => t.ReleaseDate).HasColumnName("ReleaseDate").HasColumnType("date");
            this.Property(t => t.Dimension).HasColumnName("Dimension").HasMaxLength(50);
            this.Property(t => t.DimensionsLength).HasColumnName("DimensionsLength").HasPrecision(24, 6);
            this.Property(t => t.DimensionsWidth).HasColumnName("DimensionsWidth").HasPrecision(24, 6);
            this.Property(t => t.DimensionsHeight).HasColumnName("DimensionsHeight").HasPrecision(24, 6);
            this.Property(t => t.DimensionsUnitID).HasColumnName("DimensionsUnitID");
            // The unit for the three dimension columns is kept as two values, DimensionsUnitID and
            // DimensionsUnitSprType. The traceable goods columns just below use the same pair
            // pattern.
            this.Property(t => t.DimensionsUnitSprType).HasColumnName("DimensionsUnitSprType");
            this.Property(t => t.TraceableGoodsQty).HasColumnName("TraceableGoodsQty").HasPrecision(24, 6);
            this.Property(t => t.TraceableGoodsUnitID).HasColumnName("TraceableGoodsUnitID");
            this.Property(t => t.TraceableGoodsUnitSprType).HasColumnName("TraceableGoodsUnitSprType");
            this.Property(t => t.YearOfConstruct).HasColumnName("YearOfConstruct");
            this.Property(t => t.EngineVolume).HasColumnName("EngineVolume").HasPrecision(24, 6);
            // VinCode maps to a column spelled VINCode, so SQL written directly against the table
            // must use that casing.
            this.Property(t => t.VinCode).HasColumnName("VINCode").HasMaxLength(255);
            this.Property(t => t.BodyNumber).HasColumnName("BodyNumber").HasMaxLength(40);
            this.Property(t => t.EngineNumber).HasColumnName("EngineNumber").HasMaxLength(40);
            this.Property(t => t.ChassisNumber).HasColumnName("ChassisNumber").HasMaxLength(40);
            this.Property(t => t.CabinNumber).HasColumnName("CabinNumber").HasMaxLength(40);
            this.Property(t => t.EnergyType).HasColumnName("EnergyType").HasMaxLength(40);
            this.Property(t => t.EnergyValue).HasColumnName("EnergyValue").HasPrecision(24, 6);
            // Several short caps sit close together: 3 for EnergyEdIzm, 10 for TnvedCode, 1 for
            // IntellectPropertySign, 4 for DopCode and 6 for RestrictionSign. Under EF6 validation
            // on save, a value one character over any of them fails the whole SaveChanges call.
            this.Property(t => t.EnergyEdIzm).HasColumnName("EnergyEdIzm").HasMaxLength(3);
            this.Property(t => t.Mileage).HasColumnName("Mileage").HasPrecision(24, 6);
            this.Property(t => t.TnvedCode).HasColumnName("TnvedCode").HasMaxLength(10);
            this.Property(t => t.IntellectPropertySign).HasColumnName("IntellectPropertySign").HasMaxLength(1);
            this.Property(t => t.DopCode).HasColumnName("DopCode").HasMaxLength(4);
            this.Property(t => t.RestrictionSign).HasColumnName("RestrictionSign").HasMaxLength(6);
            this.Property(t => t.UnitId).HasColumnName("UnitID");
            this.Property(t => t.ModelAutomobile).HasColumnName("ModelAutomobile").HasMaxLength(100);
            // PhysicalQty1 and PhysicalQty2 are scale-6 decimals. Each has its own unit column,
            // matched by the trailing digit, with no constraint here linking the pairs.
            this.Property(t => t.PhysicalQty1).HasColumnName("PhysicalQty1").HasPrecision(24, 6);
            this.Property(t => t.PhysicalQty2).HasColumnName("PhysicalQty2").HasPrecision(24, 6);
            this.Property(t => t.PhysicalQtyUnitID1).HasColumnName("PhysicalQtyUnitID1");
            this.Property(t => t.PhysicalQtyUnitID2).HasColumnName("PhysicalQtyUnitID2");
            // The G13a to G23 columns all share precision 20 with scale 2, so each holds at most
            // 18 digits before the point.
            this.Property(t => t.G13a).HasColumnName("G13a").HasPrecision(20, 2);
            this.Property(t => t.G13b).HasColumnName("G13b").HasPrecision(20, 2);
            this.Property(t => t.G14a).HasColumnName("G14a").HasPrecision(20, 2);
            this.Property(t => t.G14b).HasColumnName("G14b").HasPrecision(20, 2);
            this.Property(t => t.G14v).HasColumnName("G14v").HasPrecision(20, 2);
            this.Property(t => t.G14g).HasColumnName("G14g").HasPrecision(20, 2);
            this.Property(t => t.G15).HasColumnName("G15").HasPrecision(20, 2);
            this.Property(t => t.G16).HasColumnName("G16").HasPrecision(20, 2);
            this.Property(t => t.G17).HasColumnName("G17").HasPrecision(20, 2);
            this.Property(t => t.G18).HasColumnName("G18").HasPrecision(20, 2);
            this.Property(t => t.G19).HasColumnName("G19").HasPrecision(20, 2);
            this.Property(t => t.G21).HasColumnName("G21").HasPrecision(20, 2);
            this.Property(t => t.G22).HasColumnName("G22").HasPrecision(20, 2);
            this.Property(t => t.G23).HasColumnName("G23").HasPrecision(20, 2);
            // InvoiceNumber is text capped at 200 characters, while InvoiceDate below has no
            // column type and follows the default for its property type.
            this.Property(t => t.InvoiceNumber).HasColumnName("InvoiceNumber").HasMaxLength(200);
            this.Property(t => t.InvoiceDate).HasColumnName("InvoiceDate");
            this.Property(t => t.PalleteQuantity).HasColumnName("PalleteQuantity");
            this.Property(t => t.PalleteID).HasColumnName("PalleteID");
            this.Property(t => t.PalleteDescription).HasColumnName("PalleteDescription").HasMaxLength(150);
            // UserFieldsMap is stored in the column UserFields. Here the property and column names
            // differ by more than letter case, so the string, not the property name, decides where
            // the data lives.
            this.Property(t => t.UserFieldsMap).HasColumnName("UserFields");
            this.Property(t => t.CountDocuments).HasColumnName("CountDocuments");
            this.Property(t => t.TariffRateAttribute).HasColumnName("TariffRateAttribute").HasMaxLength(3);
            this.Property(t => t.MadeInKaz).HasColumnName("MadeInKaz");
            this.Property(t => t.RegNoOIS).HasColumnName("RegNoOIS").HasMaxLength(250);
            this.Property(t => t.TransportMarkID).HasColumnName("TransportMarkID");
            this.Property(t => t.CarCost).HasColumnName("CarCost").HasPrecision(20, 2);
            this.Property(t => t.CarCostCurrencyID).HasColumnName("CarCostCurrencyID");
            this.Property(t => t.CarryingCapacity).HasColumnName("CarryingCapacity").HasPrecision(24, 6);
            this.Property(t => t.CarryingCapacityUnitID).HasColumnName("CarryingCapacityUnitID");
            this.Property(t => t.MileageUnitID).HasColumnName("MileageUnitID");
            // The ten AddExpenses columns share precision 20 with scale 2. A decimal property
            // added to Product without a line here would still be mapped by convention, to a
            // column of its own name with EF6's default precision of 18 and scale 2.
            this.Property(t => t.AddExpenses1).HasColumnName("AddExpenses1").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses2).HasColumnName("AddExpenses2").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses3).HasColumnName("AddExpenses3").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses4).HasColumnName("AddExpenses4").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses5).HasColumnName("AddExpenses5").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses6).HasColumnName("AddExpenses6").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses7).HasColumnName("AddExpenses7").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses8).HasColumnName("AddExpenses8").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses9).HasColumnName("AddExpenses9").HasPrecision(20, 2);
            this.Property(t => t.AddExpenses10).HasColumnName("AddExpenses10").HasPrecision(20, 2);
            // DTGoodsNumeric and DTListNumeric get only column names, so their storage type
            // follows EF6 conventions for the property types on Product.
            this.Property(t => t.DTGoodsNumeric).HasColumnName("DTGoodsNumeric");
            this.Property(t => t.DTListNumeric).HasColumnName("DTListNumeric");
            this.Property(t => t.IdentifierG31).HasColumnName("IdentifierG31").HasMaxLength(50);
            this.Property(t => t.CustomsCost).HasColumnName("CustomsCost").HasPrecision(20, 2);
            this.Property(t => t.G44ContractName).HasColumnName("G44ContractName").HasMaxLength(500);
            this.Property(t => t.G44ContractDate).HasColumnName("G44ContractDate");
            this.Property(t => t.G44InvoiceName).HasColumnName("G44InvoiceName").HasMaxLength(500);
            this.Property(t => t.G44InvoiceDate).HasColumnName("G44InvoiceDate");
            this.Property(t => t.Sbor).HasColumnName("Sbor").HasPrecision(20, 2);
            this.Property(t => t.ProductTypeInt).HasColumnName("ProductTypeInt");
            this.Property(t => t.Contractor).HasColumnName("Contractor").HasMaxLength(500);
            this.Property(t => t.QtyWriteOff).HasColumnName("QtyWriteOff").HasPrecision(24, 6);
            this.Property(t => t.ReceiptNumDT).HasColumnName("ReceiptNumDT").HasMaxLength(100);
            this.Property(t => t.TotalInvoicePrice).HasColumnName("TotalInvoicePrice").HasPrecision(20, 2);
            this.Property(t => t.ReceiptTotalCustomsCost).HasColumnName("ReceiptTotalCustomsCost").HasPrecision(20, 2);
            // CurrencyRate uses precision 11 with scale 4, the narrowest decimal setting in this
            // map. It fits at most 7 digits before the point, so 12345678 can't be stored, and a
            // rate of 1.23456 keeps only four decimal places.
            this.Property(t => t.CurrencyRate).HasColumnName("CurrencyRate").HasPrecision(11, 4);
            this.Property(t => t.PriceWriteOff).HasColumnName("PriceWriteOff").HasPrecision(20, 2);
            this.Property(t => t.CustomsCostWriteOff).HasColumnName("CustomsCostWriteOff").HasPrecision(20, 2);
            this.Property(t => t.ReceiptTotalBrutto).HasColumnName("ReceiptTotalBrutto").HasPrecision(24, 6);
            this.Property(t => t.ReceiptTotalNetto).HasColumnName("ReceiptTotalNetto").HasPrecision(24, 6);
            this.Property(t => t.WeightWriteOff).HasColumnName("WeightWriteOff").HasPrecision(24, 6);
            this.Property(t => t.NumPT).HasColumnName("NumPT").HasMaxLength(100);
            this.Property(t => t.RemainTotalQty).HasColumnName("RemainTotalQty").HasPrecision(24, 6);
            this.Property(t => t.RemainDetailQty).HasColumnName("RemainDetailQty").HasPrecision(24, 6);
            this.Property(t => t.DatePT).HasColumnName("DatePT");
            this.Property(t => t.MnrAstana).HasColumnName("MnrAstana");
            this.Property(t => t.BruttoWriteOff).HasColumnName("BruttoWriteOff").HasPrecision(24, 6);
            // DutyRate, AntidempingRate and NDSRate are text columns capped at 300 characters.
            // Their paired Sum columns are decimals with scale 2, so a rate is stored as entered
            // while a sum is held to two places.
            this.Property(t => t.DutyRate).HasColumnName("DutyRate").HasMaxLength(300);
            this.Property(t => t.DutySum).HasColumnName("DutySum").HasPrecision(20, 2);
            this.Property(t => t.AntidempingRate).HasColumnName("AntidempingRate").HasMaxLength(300);
            this.Property(t => t.AntidempingSum).HasColumnName("AntidempingSum").HasPrecision(20, 2);
            this.Property(t => t.NDSRate).HasColumnName("NDSRate").HasMaxLength(300);
            this.Property(t => t.NDSSum).HasColumnName("NDSSum").HasPrecision(20, 2);
            this.Property(t => t.Procedure).HasColumnName("Procedure").HasMaxLength(50);
            this.Property(t => t.NumDogovor).HasColumnName("NumDogovor").HasMaxLength(500);
            // Ten numbered slots follow, each a group of six columns: DocID, a DocumentNumber
            // capped at 50 characters, and four date columns. The number in each property name
            // must match the number in its column string, since nothing here checks the pairing.
            this.Property(t => t.DocID1).HasColumnName("DocID1");
            this.Property(t => t.DocumentNumber1).HasColumnName("DocumentNumber1").HasMaxLength(50);
            this.Property(t => t.DocumentDate1).HasColumnName("DocumentDate1");
            this.Property(t => t.DocumentStartDate1).HasColumnName("DocumentStartDate1");
            this.Property(t => t.DocumentStopDate1).HasColumnName("DocumentStopDate1");
            this.Property(t => t.DocumentPresentingDate1).HasColumnName("DocumentPresentingDate1");
            this.Property(t => t.DocID2).HasColumnName("DocID2");
            this.Property(t => t.DocumentNumber2).HasColumnName("DocumentNumber2").HasMaxLength(50);
            this.Property(t => t.DocumentDate2).HasColumnName("DocumentDate2");
            this.Property(t => t.DocumentStartDate2).HasColumnName("DocumentStartDate2");
            this.Property(t => t.DocumentStopDate2).HasColumnName("DocumentStopDate2");
            this.Property(t => t.DocumentPresentingDate2).HasColumnName("DocumentPresentingDate2");
            this.Property(t => t.DocID3).HasColumnName("DocID3");
            this.Property(t => t.DocumentNumber3).HasColumnName("DocumentNumber3").HasMaxLength(50);
            this.Property(t => t.DocumentDate3).HasColumnName("DocumentDate3");
            this.Property(t => t.DocumentStartDate3).HasColumnName("DocumentStartDate3");
            this.Property(t => t.DocumentStopDate3).HasColumnName("DocumentStopDate3");
            this.Property(t => t.DocumentPresentingDate3).HasColumnName("DocumentPresentingDate3");
            this.Property(t => t.DocID4).HasColumnName("DocID4");
            this.Property(t => t.DocumentNumber4).HasColumnName("DocumentNumber4").HasMaxLength(50);
            this.Property(t => t.DocumentDate4).HasColumnName("DocumentDate4");
            this.Property(t => t.DocumentStartDate4).HasColumnName("DocumentStartDate4");
            this.Property(t => t.DocumentStopDate4).HasColumnName("DocumentStopDate4");
            this.Property(t => t.DocumentPresentingDate4).HasColumnName("DocumentPresentingDate4");
            this.Property(t => t.DocID5).HasColumnName("DocID5");
            this.Property(t => t.DocumentNumber5).HasColumnName("DocumentNumber5").HasMaxLength(50);
            this.Property(t => t.DocumentDate5).HasColumnName("DocumentDate5");
            this.Property(t => t.DocumentStartDate5).HasColumnName("DocumentStartDate5");
            this.Property(t => t.DocumentStopDate5).HasColumnName("DocumentStopDate5");
            this.Property(t => t.DocumentPresentingDate5).HasColumnName("DocumentPresentingDate5");
            this.Property(t => t.DocID6).HasColumnName("DocID6");
            this.Property(t => t.DocumentNumber6).HasColumnName("DocumentNumber6").HasMaxLength(50);
            this.Property(t => t.DocumentDate6).HasColumnName("DocumentDate6");
            this.Property(t => t.DocumentStartDate6).HasColumnName("DocumentStartDate6");
            this.Property(t => t.DocumentStopDate6).HasColumnName("DocumentStopDate6");
            this.Property(t => t.DocumentPresentingDate6).HasColumnName("DocumentPresentingDate6");
            this.Property(t => t.DocID7).HasColumnName("DocID7");
            this.Property(t => t.DocumentNumber7).HasColumnName("DocumentNumber7").HasMaxLength(50);
            this.Property(t => t.DocumentDate7).HasColumnName("DocumentDate7");
            this.Property(t => t.DocumentStartDate7).HasColumnName("DocumentStartDate7");
            this.Property(t => t.DocumentStopDate7).HasColumnName("DocumentStopDate7");
            this.Property(t => t.DocumentPresentingDate7).HasColumnName("DocumentPresentingDate7");
            this.Property(t => t.DocID8).HasColumnName("DocID8");
            this.Property(t => t.DocumentNumber8).HasColumnName("DocumentNumber8").HasMaxLength(50);
            this.Property(t => t.DocumentDate8).HasColumnName("DocumentDate8");
            this.Property(t => t.DocumentStartDate8).HasColumnName("DocumentStartDate8");
            this.Property(t => t.DocumentStopDate8).HasColumnName("DocumentStopDate8");
            this.Property(t => t.DocumentPresentingDate8).HasColumnName("DocumentPresentingDate8");
            this.Property(t => t.DocID9).HasColumnName("DocID9");
            this.Property(t => t.DocumentNumber9).HasColumnName("DocumentNumber9").HasMaxLength(50);
            this.Property(t => t.DocumentDate9).HasColumnName("DocumentDate9");
            this.Property(t => t.DocumentStartDate9).HasColumnName("DocumentStartDate9");
            this.Property(t => t.DocumentStopDate9).HasColumnName("DocumentStopDate9");
            this.Property(t => t.DocumentPresentingDate9).HasColumnName("DocumentPresentingDate9");
            this.Property(t => t.DocID10).HasColumnName("DocID10");
            this.Property(t => t.DocumentNumber10).HasColumnName("DocumentNumber10").HasMaxLength(50);
            this.Property(t => t.DocumentDate10).HasColumnName("DocumentDate10");
            this.Property(t => t.DocumentStartDate10).HasColumnName("DocumentStartDate10");
            this.Property(t => t.DocumentStopDate10).HasColumnName("DocumentStopDate10");
            this.Property(t => t.DocumentPresentingDate10).HasColumnName("DocumentPresentingDate10");
            // The ten DocumentCountryId columns pair with the slots above only by their trailing
            // number. This map configures no relationship for them.
            this.Property(t => t.DocumentCountryId1).HasColumnName("DocumentCountryId1");
            this.Property(t => t.DocumentCountryId2).HasColumnName("DocumentCountryId2");
            this.Property(t => t.DocumentCountryId3).HasColumnName("DocumentCountryId3");
            this.Property(t => t.DocumentCountryId4).HasColumnName("DocumentCountryId4");
            this.Property(t => t.DocumentCountryId5).HasColumnName("DocumentCountryId5");
            this.Property(t => t.DocumentCountryId6).HasColumnName("DocumentCountryId6");
            this.Property(t => t.DocumentCountryId7).HasColumnName("DocumentCountryId7");
            this.Property(t => t.DocumentCountryId8).HasColumnName("DocumentCountryId8");
            this.Property(t => t.DocumentCountryId9).HasColumnName("DocumentCountryId9");
            this.Property(t => t.DocumentCountryId10).HasColumnName("DocumentCountryId10");
            // In the G40 group, G40NettoWriteOff, G40Netto and G40Qty use scale 6. G40Tnved has
            // the same 10-character cap as TnvedCode, so a value that fits one fits the other.
            this.Property(t => t.G40DocID).HasColumnName("G40DocID");
            this.Property(t => t.G40NumDT).HasColumnName("G40NumDT").HasMaxLength(50);
            this.Property(t => t.G40NumProduct).HasColumnName("G40NumProduct");
            this.Property(t => t.G40NettoWriteOff).HasColumnName("G40NettoWriteOff").HasPrecision(24, 6);
            this.Property(t => t.G40Netto).HasColumnName("G40Netto").HasPrecision(24, 6);
            this.Property(t => t.G40Qty).HasColumnName("G40Qty").HasPrecision(24, 6);
            this.Property(t => t.G40UnitId).HasColumnName("G40UnitId");
            this.Property(t => t.G40CountryID).HasColumnName("G40CountryID");
            this.Property(t => t.G40Tnved).HasColumnName("G40Tnved").HasMaxLength(10);
            // In the FS group, FSNumDT is capped at 100 characters and FSIdentifier at 255.
            // FSProcedure, FSDateDT and FSGoodyNum set only a column name.
            this.Property(t => t.FSProcedure).HasColumnName("FSProcedure");
            this.Property(t => t.FSNumDT).HasColumnName("FSNumDT").HasMaxLength(100);
            this.Property(t => t.FSDateDT).HasColumnName("FSDateDT");
            this.Property(t => t.FSGoodyNum).HasColumnName("FSGoodyNum");
            this.Property(t => t.FSIdentifier).HasColumnName("FSIdentifier").HasMaxLength(255);
            this.Property(t => t.RateWriteOff).HasColumnName("RateWriteOff").HasPrecision(24, 6);
            this.Property(t => t.IsEquipment).HasColumnName("IsEquipment");
            // The Remainder and AfterWriteOff pairs for quantity, netto and brutto use scale 6,
            // while the customs cost and invoice cost pairs use scale 2. Keep a new pair on the
            // same scale as its base column so that one value stored in both reads back the same.
            this.Property(t => t.QtyRemainder).HasColumnName("QtyRemainder").HasPrecision(24, 6);
            this.Property(t => t.QtyAfterWriteOff).HasColumnName("QtyAfterWriteOff").HasPrecision(24, 6);
            this.Property(t => t.NettoRemainder).HasColumnName("NettoRemainder").HasPrecision(24, 6);
            this.Property(t => t.NettoAfterWriteOff).HasColumnName("NettoAfterWriteOff").HasPrecision(24, 6);
            this.Property(t => t.CustomsCostRemainder).HasColumnName("CustomsCostRemainder").HasPrecision(20, 2);
            this.Property(t => t.CustomsCostAfterWriteOff).HasColumnName("CustomsCostAfterWriteOff").HasPrecision(20, 2);
            this.Property(t => t.NettoPrevDT).HasColumnName("NettoPrevDT").HasPrecision(24, 6);
            this.Property(t => t.BruttoPrevDT).HasColumnName("BruttoPrevDT").HasPrecision(24, 6);
            this.Property(t => t.CustomsCostPrevDT).HasColumnName("CustomsCostPrevDT").HasPrecision(20, 2);
            this.Property(t => t.FSDateWriteOff).HasColumnName("FSDateWriteOff");
            this.Property(t => t.FSNumStatement).HasColumnName("FSNumStatement").HasMaxLength(150);
            this.Property(t => t.OrderNum).HasColumnName("OrderNum");
            this.Property(t => t.NumPrevDT).HasColumnName("NumPrevDT").HasMaxLength(100);
            this.Property(t => t.ProcPrevDT).HasColumnName("ProcPrevDT").HasMaxLength(50);
            this.Property(t => t.SborPrevDT).HasColumnName("SborPrevDT").HasPrecision(20, 2);
            this.Property(t => t.CalcInG47).HasColumnName("CalcInG47");
            this.Property(t => t.BruttoRemainder).HasColumnName("BruttoRemainder").HasPrecision(24, 6);
            this.Property(t => t.InvoiceCostRemainder).HasColumnName("InvoiceCostRemainder").HasPrecision(20, 2);
            this.Property(t => t.BruttoAfterWriteOff).HasColumnName("BruttoAfterWriteOff").HasPrecision(24, 6);
            this.Property(t => t.InvoiceCostAfterWriteOff).HasColumnName("InvoiceCostAfterWriteOff").HasPrecision(20, 2);
            this.Property(t => t.ReceiptNumDTExists).HasColumnName("ReceiptNumDTExists");
            this.Property(t => t.ReceiptIdentifierExists).HasColumnName("ReceiptIdentifierExists");
            // ShortName is capped at 100 characters, while ReceiptName just below has no cap in
            // this map.
            this.Property(t => t.ShortName).HasColumnName("ShortName").HasMaxLength(100);
            this.Property(t => t.ReceiptName).HasColumnName("ReceiptName");
            this.Property(t => t.InvoiceCostNat).HasColumnName("InvoiceCostNat").HasPrecision(20, 2);
            this.Property(t => t.RateNDS).HasColumnName("RateNDS").HasPrecision(24, 6);
            this.Property(t => t.PaymentNDS).HasColumnName("PaymentNDS").HasPrecision(20, 2);
            this.Property(t => t.OS).HasColumnName("OS");
            // Consignor and Consignee are capped at 300 characters and their region, city and
            // street columns at 120. ConsigneeStreetHouse is the exception: it sets no length, so
            // this map doesn't limit it.
            this.Property(t => t.Consignor).HasColumnName("Consignor").HasMaxLength(300);
            this.Property(t => t.ConsignorRegion).HasColumnName("ConsignorRegion").HasMaxLength(120);
            this.Property(t => t.ConsignorCity).HasColumnName("ConsignorCity").HasMaxLength(120);
            this.Property(t => t.ConsignorStreetHouse).HasColumnName("ConsignorStreetHouse").HasMaxLength(120);
            this.Property(t => t.Consignee).HasColumnName("Consignee").HasMaxLength(300);
            this.Property(t => t.ConsigneeCountryId).HasColumnName("ConsigneeCountryID");
            this.Property(t => t.ConsigneeRegion).HasColumnName("ConsigneeRegion").HasMaxLength(120);
            this.Property(t => t.ConsigneeCity).HasColumnName("ConsigneeCity").HasMaxLength(120);
            this.Property(t => t.ConsigneeStreetHouse).HasColumnName("ConsigneeStreetHouse");
            // ContainersJson, MarkingCodes, Gtin and Ntin carry only a column name here, so their
            // column type and any length limit come from EF6 conventions for the property types on
            // Product.
            this.Property(t => t.ContainersJson).HasColumnName("ContainersJson");
            this.Property(t => t.MarkingCodes).HasColumnName("MarkingCodes");
            this.Property(t => t.Gtin).HasColumnName("Gtin");
            this.Property(t => t.Ntin).HasColumnName("Ntin");
            // GoodyName has the largest cap in this map at 1250 characters. A longer value is
            // rejected by validation on save, not shortened.
            this.Property(t => t.GoodyName).HasColumnName("GoodyName").HasMaxLength(1250);
            this.Property(t => t.CarIdNumber).HasColumnName("CarIdNumber").HasMaxLength(50);
            this.Property(t => t.CSLimitDate).HasColumnName("CSLimitDate");
            this.Property(t => t.ProcessingProductsCost).HasColumnName("ProcessingProductsCost").HasPrecision(20, 2);
            // The three excise columns each allow at most 9 characters. A first or last number of
            // 10 characters fails validation on save.
            this.Property(t => t.ExciseSeries).HasColumnName("ExciseSeries").HasMaxLength(9);
            this.Property(t => t.ExciseFirstNumber).HasColumnName("ExciseFirstNumber").HasMaxLength(9);
            this.Property(t => t.ExciseLastNumber).HasColumnName("ExciseLastNumber").HasMaxLength(9);
            this.Property(t => t.MdpPartNumber).HasColumnName("MdpPartNumber");
            this.Property(t => t.TnvedUnitQty).HasColumnName("TnvedUnitQty").HasPrecision(24, 6);
            // HasRequired makes every Product need a DocHeader, so the DocumentId column is not
            // nullable. WithMany ties this link to the Products collection on DocHeader, so both
            // sides describe one relationship rather than two. HasForeignKey reuses the DocumentId
            // property mapped near the top instead of letting EF add its own key column. Under
            // EF6's default conventions, a required one-to-many link also gets cascade delete, so
            // removing a header removes its products.
            this.HasRequired(t => t.DocHeader)
                .WithMany(t => t.Products)
                .HasForeignKey(c => c.DocumentId);
        }
    }
}
