/*
 * Configures Entity Framework to store ManufacturerName in table Catalogs.ManufacturerNames, keyed
 * by ID, with ID and Name in same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class ManufacturerNameMap : EntityTypeConfiguration<ManufacturerName>
    {
        public ManufacturerNameMap()
        {
            HasKey(t => t.ID);

            ToTable("ManufacturerNames", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
        }
    }
}
