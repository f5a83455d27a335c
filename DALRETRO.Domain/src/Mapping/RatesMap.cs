/*
 * Maps Rates to the Rates table in the default schema. It marks the main tax fields as required,
 * caps the text lengths and names every column. Most column names match the property names, apart
 * from two snake_case flags.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.Domain.Mapping
{
    public class RatesMap : EntityTypeConfiguration<Rates>
    {
        public RatesMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Properties
            Property(t => t.GroupeCode)
                .IsRequired()
                .HasMaxLength(10);

            // Comment is optional but limited to 1200 characters, and longer text fails validation
            // on SaveChanges.
            Property(t => t.Comment)
                .HasMaxLength(1200);

            // The first tax set and the exception flag are required. TaxBase, TaxUnitID,
            // TaxCurrencyID and the dates get no rule here, so their nullability follows their
            // property types.
            Property(t => t.TaxAdvalor)
                .IsRequired();

            Property(t => t.TaxSpecific)
                .IsRequired();

            Property(t => t.TaxSign)
                .IsRequired();

            Property(t => t.HasException)
                .IsRequired();

            // RateDetail is optional and capped at 200 characters.
            Property(t => t.RateDetail)
                .HasMaxLength(200);

            // Table & Column Mappings
            ToTable("Rates");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.GroupeCode).HasColumnName("GroupeCode");
            Property(t => t.Comment).HasColumnName("Comment");
            Property(t => t.TaxAdvalor).HasColumnName("TaxAdvalor");
            Property(t => t.TaxSpecific).HasColumnName("TaxSpecific");
            Property(t => t.TaxBase).HasColumnName("TaxBase");
            Property(t => t.TaxUnitID).HasColumnName("TaxUnitID");
            Property(t => t.TaxCurrencyID).HasColumnName("TaxCurrencyID");
            Property(t => t.TaxSign).HasColumnName("TaxSign");
            Property(t => t.HasException).HasColumnName("HasException");
            Property(t => t.EndDate).HasColumnName("EndDate");
            Property(t => t.BeginDate).HasColumnName("BeginDate");
            Property(t => t.TaxEmpty).HasColumnName("TaxEmpty");
            Property(t => t.RateDetail).HasColumnName("RateDetail");
            Property(t => t.RateID).HasColumnName("RateID");
            Property(t => t.PPID).HasColumnName("PPID");
            Property(t => t.IDPPBegins).HasColumnName("IDPPBegins");
            Property(t => t.IDPPEnds).HasColumnName("IDPPEnds");
            // ArhSign and IgnoreSign map to the columns arh_sign and ignore_sign, so raw SQL must
            // use these spellings.
            Property(t => t.ArhSign).HasColumnName("arh_sign");
            Property(t => t.IgnoreSign).HasColumnName("ignore_sign");
            // The second tax set, the fields with the suffix 2, gets no required or length rule
            // here.
            Property(t => t.TaxAdvalor2).HasColumnName("TaxAdvalor2");
            Property(t => t.TaxSpecific2).HasColumnName("TaxSpecific2");
            Property(t => t.TaxBase2).HasColumnName("TaxBase2");
            Property(t => t.TaxUnitID2).HasColumnName("TaxUnitID2");
            Property(t => t.TaxCurrencyID2).HasColumnName("TaxCurrencyID2");
            Property(t => t.TaxSign2).HasColumnName("TaxSign2");
            Property(t => t.TaxesCalc).HasColumnName("TaxesCalc");

            // CData gets a column name only, with no length or type facet.
            Property(t => t.CData).HasColumnName("CData");


        }
    }
}
