/*
 * Maps ExpressDT to Documents.ExpressDT, keyed by ID. Its two header references, Header1ID and
 * Header2ID, are plain columns with no configured relations.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class ExpressDTMap : EntityTypeConfiguration<ExpressDT>
    {
        public ExpressDTMap()
        {
            HasKey(t => t.ID);

            ToTable("ExpressDT", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Header1Id).HasColumnName("Header1ID");
            Property(t => t.Header2Id).HasColumnName("Header2ID");
        }
    }
}
