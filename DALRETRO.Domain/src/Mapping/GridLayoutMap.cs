/*
 * Maps GridLayout entities to Settings.GridLayouts, keyed by ID; XMLData is the only constrained
 * property and is required, so EF rejects saving a layout whose XMLData is null.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.Domain.Mapping
{
	public class GridLayoutMap : EntityTypeConfiguration<GridLayout>
	{
		public GridLayoutMap()
		{
			// Простой ключ
			this.HasKey(t => t.ID);

			// Properties
			this.Property(t => t.XMLData).IsRequired();

			// Table & Column Mappings
			this.ToTable("GridLayouts", "Settings");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(t => t.UserID).HasColumnName("UserID");
			this.Property(t => t.SсhemeID).HasColumnName("SсhemeID");
			this.Property(t => t.XMLData).HasColumnName("XMLData");
		}
	}
}
