/*
 * Configures how Entity Framework Code First stores the Vsklad Product entity in table
 * Invoice.Products. It sets the key, bounds string lengths and decimal precision, then binds each
 * property to a column. Each Property call returns the configuration for that one property, so the
 * facets set in the first half and the column names set in the second half combine on the same
 * property, and the order between them does not matter. Properties given no facet here fall back
 * to EF's conventions for their CLR type. The constructor runs when the model is built, once an
 * instance is added to the model builder's configurations.
 */
namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Any change to a length, precision or column name here changes the model EF uses, so the
    /// database column has to be changed to match.
    /// </summary>
    public class VskladProductMap : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DALRETRO.Domain.Models.Vsklad.Product>
    {
        /// <summary>
        /// ID alone identifies a row; DocumentID and the other ids mapped below are plain columns,
        /// and this class configures no relationships.
        /// </summary>
        public VskladProductMap() : base()
        {
            // Primary Key
            this.HasKey(t => t.ID);

            // Properties
            this.Property(t => t.Tnved)
                .HasMaxLength(10);

            // HasMaxLength sizes the column when EF generates the schema. With EF validation on,
            // it also makes SaveChanges reject a longer string, so a five-character DopCode is
            // refused before reaching the database.
            this.Property(t => t.DopCode)
                .HasMaxLength(4);

            // IsFixedLength makes this a fixed-width column of three characters. The database pads
            // a shorter value with trailing spaces, so a two-character code comes back with a
            // space appended, and string comparisons in code must allow for that.
            this.Property(t => t.UnitQualifierCode)
                .HasMaxLength(3)
                .IsFixedLength();

            this.Property(t => t.UnitQualifierName)
                .HasMaxLength(128);

            this.Property(t => t.UnitQualifierFullName)
                .HasMaxLength(128);

            // Name allows up to 3000 characters, the widest bounded text on this entity.
            this.Property(t => t.Name)
                .HasMaxLength(3000);

            this.Property(t => t.PrefSbor)
                .HasMaxLength(2)
                .IsFixedLength();

            this.Property(t => t.PrefDuty)
                .HasMaxLength(2)
                .IsFixedLength();

            // PrefExcise is a single fixed character, unlike the two-character PrefSbor, PrefDuty
            // and PrefNDS, so it cannot hold a two-character value from those fields.
            this.Property(t => t.PrefExcise)
                .HasMaxLength(1)
                .IsFixedLength();

            this.Property(t => t.PrefNDS)
                .HasMaxLength(2)
                .IsFixedLength();

            this.Property(t => t.Manufacturer)
                .HasMaxLength(150);

            this.Property(t => t.TradeMark)
                .HasMaxLength(150);

            this.Property(t => t.GoodsMark)
                .HasMaxLength(200);

            this.Property(t => t.GoodsModel)
                .HasMaxLength(50);

            this.Property(t => t.Article)
                .HasMaxLength(50);

            this.Property(t => t.Identifier)
                .HasMaxLength(255);

            // The Rate* fields are text of up to 250 characters, not numbers; the matching
            // Payment* values mapped below get no facet here.
            this.Property(t => t.RateSbor)
                .HasMaxLength(250);

            this.Property(t => t.RateDuty)
                .HasMaxLength(250);

            this.Property(t => t.RateExcise)
                .HasMaxLength(250);

            this.Property(t => t.RateNDS)
                .HasMaxLength(250);

            this.Property(t => t.RateSafeDuty)
                .HasMaxLength(250);

            this.Property(t => t.RateAntidemping)
                .HasMaxLength(250);

            this.Property(t => t.RateSpecial)
                .HasMaxLength(250);

            // Each payment mode code is limited to four characters, the same width as DopCode.
            this.Property(t => t.PaymentModeCodeDuty)
                .HasMaxLength(4);

            this.Property(t => t.PaymentModeCodeExcise)
                .HasMaxLength(4);

            this.Property(t => t.PaymentModeCodeSafeDuty)
                .HasMaxLength(4);

            this.Property(t => t.PaymentModeCodeAntidemping)
                .HasMaxLength(4);

            this.Property(t => t.PaymentModeCodeSpecial)
                .HasMaxLength(4);

            // OriginCountryCode is a fixed two-character column, so a one-character value comes
            // back padded with a space.
            this.Property(t => t.OriginCountryCode)
                .HasMaxLength(2)
                .IsFixedLength();

            this.Property(t => t.OriginCountryName)
                .HasMaxLength(40);

            // HasPrecision(24, 6) gives decimal(24,6): 24 digits, 6 of them after the point,
            // leaving 18 before it. So 123456789012345678.123456 fits, a value with 19 integer
            // digits does not, and nothing past the sixth decimal place is kept.
            this.Property(t => t.GoodsQuantity)
                .HasPrecision(24, 6);

            this.Property(t => t.Brutto)
                .HasPrecision(24, 6);

            this.Property(t => t.Netto)
                .HasPrecision(24, 6);

            this.Property(t => t.RateNDSGoodsTS)
                .HasPrecision(24, 6);

            this.Property(t => t.InvoiceNumber)
                .HasMaxLength(200);

            this.Property(t => t.G37DT)
                .HasMaxLength(15);

            this.Property(t => t.ROP)
                .HasMaxLength(15);

            this.Property(t => t.GoodsStandard)
                .HasMaxLength(50);

            this.Property(t => t.GoodsSort)
                .HasMaxLength(50);

            this.Property(t => t.WoodSortiment)
                .HasMaxLength(30);

            this.Property(t => t.WoodKind)
                .HasMaxLength(20);

            this.Property(t => t.Dimensions)
                .HasMaxLength(50);

            // RateExiseValue has the same 24,6 precision as the quantity and weight fields above.
            this.Property(t => t.RateExiseValue)
                .HasPrecision(24, 6);

            this.Property(t => t.NtmD0129)
                .HasMaxLength(15);

            this.Property(t => t.NtmD0122)
                .HasMaxLength(15);

            this.Property(t => t.Ntin)
                .HasMaxLength(100);

            this.Property(t => t.Gtin)
                .HasMaxLength(100);

            // IsMaxLength leaves MarkingCode as a max-length column, so EF applies no length check
            // to it.
            this.Property(t => t.MarkingCode)
                .IsMaxLength();
            // Table & Column Mappings
            this.ToTable("Products", "Invoice");
            // From here each property is bound to a column by name. Where the string equals the
            // property name, the call only makes the default explicit, but it also pins the column
            // so that renaming the property does not change the schema.
            this.Property(t => t.ID).HasColumnName("ID");
            this.Property(t => t.DocumentID).HasColumnName("DocumentID");
            // ProductTypeInt is stored in column ProductType; the Int suffix is dropped only in
            // the column name, as for the allocation algorithm columns below.
            this.Property(t => t.ProductTypeInt).HasColumnName("ProductType");
            this.Property(t => t.SpecificationProductID).HasColumnName("SpecificationProductID");
            this.Property(t => t.DTProductNumber).HasColumnName("DTProductNumber");
            this.Property(t => t.SpecificationProductNumber).HasColumnName("SpecificationProductNumber");
            this.Property(t => t.Tnved).HasColumnName("Tnved");
            this.Property(t => t.DopCode).HasColumnName("DopCode");
            this.Property(t => t.GoodsQuantity).HasColumnName("GoodsQuantity");
            this.Property(t => t.UnitQualifierCode).HasColumnName("UnitQualifierCode");
            this.Property(t => t.UnitQualifierName).HasColumnName("UnitQualifierName");
            this.Property(t => t.UnitQualifierFullName).HasColumnName("UnitQualifierFullName");
            this.Property(t => t.Brutto).HasColumnName("Brutto");
            this.Property(t => t.Netto).HasColumnName("Netto");
            this.Property(t => t.Name).HasColumnName("Name");
            // InvoiceCost, InvoiceCostNat, CustomsCost and StatisticalCost get no precision above,
            // so they take EF's default mapping for their CLR type; for a decimal that is
            // decimal(18,2), which keeps two decimal places.
            this.Property(t => t.InvoiceCost).HasColumnName("InvoiceCost");
            this.Property(t => t.InvoiceCostNat).HasColumnName("InvoiceCostNat");
            this.Property(t => t.CustomsCost).HasColumnName("CustomsCost");
            this.Property(t => t.StatisticalCost).HasColumnName("StatisticalCost");
            this.Property(t => t.PrefSbor).HasColumnName("PrefSbor");
            this.Property(t => t.PrefDuty).HasColumnName("PrefDuty");
            this.Property(t => t.PrefExcise).HasColumnName("PrefExcise");
            this.Property(t => t.PrefNDS).HasColumnName("PrefNDS");
            this.Property(t => t.Manufacturer).HasColumnName("Manufacturer");
            this.Property(t => t.TradeMark).HasColumnName("TradeMark");
            this.Property(t => t.GoodsMark).HasColumnName("GoodsMark");
            this.Property(t => t.GoodsModel).HasColumnName("GoodsModel");
            this.Property(t => t.Article).HasColumnName("Article");
            this.Property(t => t.Identifier).HasColumnName("Identifier");
            // SerialNumbers gets no max length above, so by EF convention a string property here
            // maps to an unbounded column.
            this.Property(t => t.SerialNumbers).HasColumnName("SerialNumbers");
            this.Property(t => t.RateSbor).HasColumnName("RateSbor");
            this.Property(t => t.PaymentSbor).HasColumnName("PaymentSbor");
            this.Property(t => t.RateDuty).HasColumnName("RateDuty");
            this.Property(t => t.PaymentDuty).HasColumnName("PaymentDuty");
            this.Property(t => t.RateExcise).HasColumnName("RateExcise");
            this.Property(t => t.PaymentExcise).HasColumnName("PaymentExcise");
            this.Property(t => t.RateNDS).HasColumnName("RateNDS");
            this.Property(t => t.PaymentNDS).HasColumnName("PaymentNDS");
            this.Property(t => t.RateSafeDuty).HasColumnName("RateSafeDuty");
            this.Property(t => t.PaymentSafeDuty).HasColumnName("PaymentSafeDuty");
            this.Property(t => t.RateAntidemping).HasColumnName("RateAntidemping");
            this.Property(t => t.PaymentAntidemping).HasColumnName("PaymentAntidemping");
            this.Property(t => t.RateSpecial).HasColumnName("RateSpecial");
            this.Property(t => t.PaymentSpecial).HasColumnName("PaymentSpecial");
            this.Property(t => t.PaymentModeCodeDuty).HasColumnName("PaymentModeCodeDuty");
            this.Property(t => t.PaymentModeCodeExcise).HasColumnName("PaymentModeCodeExcise");
            this.Property(t => t.PaymentModeCodeSafeDuty).HasColumnName("PaymentModeCodeSafeDuty");
            this.Property(t => t.PaymentModeCodeAntidemping).HasColumnName("PaymentModeCodeAntidemping");
            this.Property(t => t.PaymentModeCodeSpecial).HasColumnName("PaymentModeCodeSpecial");
            this.Property(t => t.OriginCountryCode).HasColumnName("OriginCountryCode");
            this.Property(t => t.OriginCountryName).HasColumnName("OriginCountryName");
            // Each ...AllocationAlgorithmInt property maps to a column named without the Int
            // suffix.
            this.Property(t => t.PaymentSborAllocationAlgorithmInt).HasColumnName("PaymentSborAllocationAlgorithm");
            this.Property(t => t.PaymentDutyAllocationAlgorithmInt).HasColumnName("PaymentDutyAllocationAlgorithm");
            this.Property(t => t.PaymentExciseAllocationAlgorithmInt).HasColumnName("PaymentExciseAllocationAlgorithm");
            this.Property(t => t.PaymentNDSAllocationAlgorithmInt).HasColumnName("PaymentNDSAllocationAlgorithm");
            this.Property(t => t.PaymentSafeDutyAllocationAlgorithmInt).HasColumnName("PaymentSafeDutyAllocationAlgorithm");
            // A column name string must match the database column character for character. Both
            // this property and its column use the spelling Algoritm, so changing only one side
            // breaks the mapping.
            this.Property(t => t.PaymentAntidempingAllocationAlgoritmInt).HasColumnName("PaymentAntidempingAllocationAlgoritm");
            this.Property(t => t.PaymentSpecialAllocationAlgorithmInt).HasColumnName("PaymentSpecialAllocationAlgorithm");
            this.Property(t => t.CustomsCostAllocationAlgorithmInt).HasColumnName("CustomsCostAllocationAlgorithm");
            // Key and ParentKey are ordinary columns; the entity key is still ID, as set by HasKey
            // above.
            this.Property(t => t.Key).HasColumnName("Key");
            this.Property(t => t.ParentKey).HasColumnName("ParentKey");
            // UserFieldsXml is read from and written to column UserFields, the only other mapping
            // besides the Int cases where the property and column names differ.
            this.Property(t => t.UserFieldsXml).HasColumnName("UserFields");
            this.Property(t => t.RateNDSGoodsTS).HasColumnName("RateNDSGoodsTS");
            this.Property(t => t.TariffRateType).HasColumnName("TariffRateType");
            this.Property(t => t.AdditionalExpenses).HasColumnName("AdditionalExpenses");
            // The nine numbered AdditionalExpenses columns follow the same name-equals-property
            // pattern as AdditionalExpenses itself and get no precision above.
            this.Property(t => t.AdditionalExpenses1).HasColumnName("AdditionalExpenses1");
            this.Property(t => t.AdditionalExpenses2).HasColumnName("AdditionalExpenses2");
            this.Property(t => t.AdditionalExpenses3).HasColumnName("AdditionalExpenses3");
            this.Property(t => t.AdditionalExpenses4).HasColumnName("AdditionalExpenses4");
            this.Property(t => t.AdditionalExpenses5).HasColumnName("AdditionalExpenses5");
            this.Property(t => t.AdditionalExpenses6).HasColumnName("AdditionalExpenses6");
            this.Property(t => t.AdditionalExpenses7).HasColumnName("AdditionalExpenses7");
            this.Property(t => t.AdditionalExpenses8).HasColumnName("AdditionalExpenses8");
            this.Property(t => t.AdditionalExpenses9).HasColumnName("AdditionalExpenses9");
            this.Property(t => t.InvoiceNumber).HasColumnName("InvoiceNumber");
            // InvoiceDate and, below, DateIssue have no facet above and use EF's default mapping
            // for their type.
            this.Property(t => t.InvoiceDate).HasColumnName("InvoiceDate");
            this.Property(t => t.G37DT).HasColumnName("G37DT");
            this.Property(t => t.ROP).HasColumnName("ROP");
            this.Property(t => t.GoodsStandard).HasColumnName("GoodsStandard");
            this.Property(t => t.GoodsSort).HasColumnName("GoodsSort");
            this.Property(t => t.WoodSortiment).HasColumnName("WoodSortiment");
            this.Property(t => t.WoodKind).HasColumnName("WoodKind");
            this.Property(t => t.Dimensions).HasColumnName("Dimensions");
            this.Property(t => t.DateIssue).HasColumnName("DateIssue");
            // The property and the column both use the spelling EngineVolumeQuanity, and they must
            // stay identical for the mapping to hold.
            this.Property(t => t.EngineVolumeQuanity).HasColumnName("EngineVolumeQuanity");
            this.Property(t => t.RateExiseValue).HasColumnName("RateExiseValue");
            this.Property(t => t.OS).HasColumnName("OS");
            this.Property(t => t.NtmD0129).HasColumnName("NtmD0129");
            this.Property(t => t.NtmD0122).HasColumnName("NtmD0122");
            this.Property(t => t.Ntin).HasColumnName("Ntin");
            this.Property(t => t.Gtin).HasColumnName("Gtin");
            this.Property(t => t.MarkingCode).HasColumnName("MarkingCode");
            // A property added to the entity but not listed here is still mapped by EF convention
            // under its own name unless it is excluded.
            this.Property(t => t.G44).HasColumnName("G44");
        }
    }
}
