/*
 * Maps RatesCountryIN to the RatesCountryIN table in the default schema, keyed by country instead
 * of by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.Domain.Mapping
{
    public class RatesCountryINMap : EntityTypeConfiguration<RatesCountryIN>
    {
        public RatesCountryINMap()
        {
            // Primary Key
            Ignore(t => t.ID);
            // ID is ignored, so CountryID alone is the key. This allows at most one row, and so
            // one RateID, per country, and a second entity with the same CountryID is a key
            // conflict.
            HasKey(t => new { t.CountryID });

            // Properties
            Property(t => t.RateID)
                .IsRequired();

          
            // Table & Column Mappings
            ToTable("RatesCountryIN");
            Property(t => t.CountryID).HasColumnName("CountryID");
            Property(t => t.RateID).HasColumnName("RateID");


        }
    }
}
