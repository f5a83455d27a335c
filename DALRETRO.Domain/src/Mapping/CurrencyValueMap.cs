/*
 * Maps CurrencyValue rows in Catalogs.CurrencyValues; each row is tied by OwnerID to one Currency
 * and listed in its CurrencyValues collection, and Name is required and limited to 100 characters.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
	public class CurrencyValueMap : EntityTypeConfiguration<CurrencyValue>
	{
		public CurrencyValueMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Properties
			this.Property(t => t.Name).IsRequired().HasMaxLength(100);

			// Table & Column Mappings
			this.ToTable("CurrencyValues", "Catalogs");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(t => t.OwnerId).HasColumnName("OwnerID");
			this.Property(t => t.LanguageId).HasColumnName("LanguageID");
			this.Property(t => t.Name).HasColumnName("Name");
			// ShortName gets no length or required rule here, so EF conventions decide its column
			// shape.
			this.Property(t => t.ShortName).HasColumnName("ShortName");

			// Ассоциация с валютой (1 - *)
			this
				.HasRequired(t => t.Currency)
				.WithMany(t => t.CurrencyValues).HasForeignKey(d => d.OwnerId);
		}
	}
}
