/*
 * Maps SchemaName to Settings.SchemaNames, keyed by ID, and stores each Name with its XmlData in
 * same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.Domain.Mapping
{
    public class SchemaNameMap : EntityTypeConfiguration<SchemaName>
    {
        public SchemaNameMap()
        {
            HasKey(t => t.ID);

            ToTable("SchemaNames", "Settings");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
            Property(t => t.XmlData).HasColumnName("XmlData");
        }
    }
}
