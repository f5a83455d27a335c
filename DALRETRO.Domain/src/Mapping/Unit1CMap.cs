/*
 * Maps Unit1C to Catalogs.Units1C, keyed by ID. It has a required fixed-length code plus columns
 * for the name and the national and international designations and codes.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
    public class Unit1CMap : EntityTypeConfiguration<Unit1C>
    {
        public Unit1CMap()
        {
            HasKey(t => t.ID);

            // Code is required and fixed at three characters, so a one-character code such as "5"
            // is stored padded with spaces to three.
            Property(t => t.Code)
                .IsRequired()
                .IsFixedLength()
                .HasMaxLength(3);

            ToTable("Units1C", "Catalogs");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Code).HasColumnName("Code");
            Property(t => t.Name).HasColumnName("Name");
            Property(t => t.DesNat).HasColumnName("DesNat");
            Property(t => t.DesInter).HasColumnName("DesInter");
            Property(t => t.CodeNat).HasColumnName("CodeNat");
            Property(t => t.CodeInter).HasColumnName("CodeInter");
        }
    }
}
