/*
 * Maps ExceptTnvedValue rows in Catalogs.ExceptTnvedValues; each must belong through OwnerID to
 * one ExceptTnved and appears in its ExceptTnvedValues collection, and Name must be present and
 * may run to 3000 characters, far longer than the other catalog value names.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
	public class ExceptTnvedValueMap : EntityTypeConfiguration<ExceptTnvedValue>
	{
		public ExceptTnvedValueMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Properties
			this.Property(t => t.Name).IsRequired().HasMaxLength(3000);

			// Table & Column Mappings
			this.ToTable("ExceptTnvedValues", "Catalogs");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(t => t.OwnerId).HasColumnName("OwnerID");
			this.Property(t => t.LanguageId).HasColumnName("LanguageID");
			this.Property(t => t.Name).HasColumnName("Name");

			// Ассоциация с Tnved (1 - *)
			this
				.HasRequired(t => t.ExceptTnved)
				.WithMany(t => t.ExceptTnvedValues).HasForeignKey(d => d.OwnerId);
		}
	}
}
