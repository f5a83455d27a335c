/*
 * Maps ExceptTnved entities to Catalogs.ExceptTnveds with a required Code of at most 10
 * characters; ExceptTnvedValue rows point back here through their OwnerID, as ExceptTnvedValueMap
 * configures.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
	public class ExceptTnvedMap : EntityTypeConfiguration<ExceptTnved>
	{
		public ExceptTnvedMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Properties
			this.Property(t => t.Code).IsRequired().HasMaxLength(10);

			// Table & Column Mappings
			this.ToTable("ExceptTnveds", "Catalogs");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(t => t.Code).HasColumnName("Code");
			this.Property(t => t.Exception).HasColumnName("Exception");
		}
	}
}
