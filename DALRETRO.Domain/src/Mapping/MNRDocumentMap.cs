/*
 * Maps MNRDocument to the MNRDocument table in the model's default schema, keyed by ID. Every
 * property goes to a same-named column, and NormActId has no configured relation to MNRNormAct.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.MNR;

namespace DALRETRO.Domain.Mapping
{
    public class MNRDocumentMap : EntityTypeConfiguration<MNRDocument>
    {
        public MNRDocumentMap()
        {
            // Primary Key
            HasKey(t => t.ID);

            // Table & Column Mappings
            ToTable("MNRDocument");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.NormActId).HasColumnName("NormActId");
            Property(t => t.DocName).HasColumnName("DocName");
            Property(t => t.ShortName).HasColumnName("ShortName");
            Property(t => t.Dir).HasColumnName("Dir");
            Property(t => t.DocType).HasColumnName("DocType");
        }
    }
}
