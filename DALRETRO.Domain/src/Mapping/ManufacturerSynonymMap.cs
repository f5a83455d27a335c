/*
 * Maps ManufacturerSynonym to Catalogs.ManufacturerSynonyms and links each synonym row to a
 * manufacturer name and to a manufacturer through two foreign keys, NameID and ManufacturerID.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class ManufacturerSynonymMap : EntityTypeConfiguration<ManufacturerSynonym>
    {
        public ManufacturerSynonymMap()
        {
            HasKey(t => t.ID);

            ToTable("ManufacturerSynonyms", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.NameID).HasColumnName("NameID");
            Property(t => t.ManufacturerID).HasColumnName("ManufacturerID");

            // Both relations are optional, so a synonym may lack either link; each side's Synonyms
            // collection gathers the rows that point at it.
            HasOptional(t => t.ManufacturerName).WithMany(t => t.Synonyms).HasForeignKey(d => d.NameID);
            HasOptional(t => t.Manufacturer).WithMany(t => t.Synonyms).HasForeignKey(d => d.ManufacturerID);
        }
    }
}
