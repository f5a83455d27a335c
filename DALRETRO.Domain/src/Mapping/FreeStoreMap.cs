/*
 * Maps FreeStore to Catalogs.FreeStores, keyed by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class FreeStoreMap : EntityTypeConfiguration<FreeStore>
    {
        public FreeStoreMap()
        {
            HasKey(t => t.ID);

            ToTable("FreeStores", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            // The type is stored through FreeStoreTypeByte.
            Ignore(t => t.FreeStoreType);
            // The database column keeps the name FreeStoreType, while the entity reads and writes
            // it through the byte property.
            Property(t => t.FreeStoreTypeByte).HasColumnName("FreeStoreType");
        }
    }
}
