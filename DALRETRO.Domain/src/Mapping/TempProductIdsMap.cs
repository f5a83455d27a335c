/*
 * Maps TempProductIds to Documents.TempProductIds, keyed by ID; each row pairs a SessionID with a
 * ProductID, and no relation is set up for either column.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class TempProductIdsMap : EntityTypeConfiguration<TempProductIds>
    {
        public TempProductIdsMap()
        {
            HasKey(t => t.ID);

            ToTable("TempProductIds", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.SessionID).HasColumnName("SessionID");
            Property(t => t.ProductID).HasColumnName("ProductID");
        }
    }
}
