/*
 * Maps Supplier to table Catalogs.Suppliers, keyed by ID, with ID and Name in same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class SupplierMap : EntityTypeConfiguration<Supplier>
    {
        public SupplierMap()
        {
            HasKey(t => t.ID);

            ToTable("Suppliers", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
        }
    }
}
