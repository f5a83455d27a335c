/*
 * Maps Nomenclature rows to the Documents.Nomenclatures table with Entity Framework fluent
 * configuration. Each row may point to a document header through HeaderID, and deleting that
 * header also deletes its nomenclature rows.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class NomenclatureMap : EntityTypeConfiguration<Nomenclature>
    {
        public NomenclatureMap()
        {
            HasKey(t => t.ID);

            ToTable("Nomenclatures", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            // The property ExpressionsMap is stored in a column named Expressions, so the property
            // name and the column name differ.
            Property(t => t.ExpressionsMap).HasColumnName("Expressions");

            //связь
            HasOptional(t => t.DocHeader).WithMany(p => p.NomenclatureList).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }

    }
}
