/*
 * Maps GovermentResolutions, keyed by ID, to a table given without a schema, so the model's
 * default schema applies. RateID and InsteadOfID are plain columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.Domain.Mapping
{
    public class GovermentResolutionsMap : EntityTypeConfiguration<GovermentResolutions>
    {
        public GovermentResolutionsMap()
        {
            HasKey(t => t.ID);

            ToTable("GovermentResolutions");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.RateID).HasColumnName("RateID");
            Property(t => t.InsteadOfID).HasColumnName("InsteadOfID");
        }
    }
}
