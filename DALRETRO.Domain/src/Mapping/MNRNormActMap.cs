/*
 * Maps MNRNormAct to the MNRNormAct table in the model's default schema, keyed by ID, with each
 * property in a same-named column.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.MNR;

namespace DALRETRO.Domain.Mapping
{
    public class MNRNormActMap : EntityTypeConfiguration<MNRNormAct>
    {
        public MNRNormActMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("MNRNormAct");
            Property(t => t.ID).HasColumnName("ID");
            // ParentId is a plain column; no self-reference to a parent act is configured here, so
            // it stays only a value.
            Property(t => t.ParentId).HasColumnName("ParentId");
            Property(t => t.Name).HasColumnName("Name");
            Property(t => t.Nomer).HasColumnName("Nomer");
            Property(t => t.StartDate).HasColumnName("StartDate");
            Property(t => t.EndDate).HasColumnName("EndDate");
            Property(t => t.Description).HasColumnName("Description");
            Property(t => t.Dir).HasColumnName("Dir");
            // CountryId likewise has no configured relation.
            Property(t => t.CountryId).HasColumnName("CountryId");
            Property(t => t.URL).HasColumnName("URL");
        }
    }
}
