/*
 * Maps Manufacturer to Catalogs.Manufacturers, keyed by ID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class ManufacturerMap : EntityTypeConfiguration<Manufacturer>
    {
        public ManufacturerMap()
        {
            HasKey(t => t.ID);

            ToTable("Manufacturers", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.NameID).HasColumnName("NameID");

            // NameID is an optional foreign key, so a manufacturer can exist without a
            // ManufacturerName, and each name lists its rows in Manufacturers.
            HasOptional(t => t.ManufacturerName).WithMany(t => t.Manufacturers).HasForeignKey(d => d.NameID);
        }
    }
}
