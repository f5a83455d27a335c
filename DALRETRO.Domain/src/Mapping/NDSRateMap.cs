/*
 * Maps NDSRate to table dbo.NDSRates, keyed by ID, so each row pairs a TnvedCode with its Rate in
 * same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class NDSRateMap : EntityTypeConfiguration<NDSRate>
    {
        public NDSRateMap()
        {
            HasKey(t => t.ID);

            ToTable("NDSRates", "dbo");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.TnvedCode).HasColumnName("TnvedCode");
            Property(t => t.Rate).HasColumnName("Rate");
        }
    }
}
