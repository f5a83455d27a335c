/*
 * Maps CountryValue entities to Catalogs.CountryValues, with a required Name of up to 250
 * characters and a required DisplayName of up to 100, and ties each row to exactly one Country,
 * whose CountryValues collection holds it.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
	public class CountryValueMap : EntityTypeConfiguration<CountryValue>
	{
		public CountryValueMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Properties
			this.Property(t => t.Name).IsRequired().HasMaxLength(250);
			this.Property(t => t.DisplayName).IsRequired().HasMaxLength(100);

			// Table & Column Mappings
			this.ToTable("CountryValues", "Catalogs");
			this.Property(t => t.ID).HasColumnName("ID");
			// OwnerId is the foreign key of the required Country association below, so every row
			// must reference an existing Country.
			this.Property(t => t.OwnerId).HasColumnName("OwnerID");
			this.Property(t => t.LanguageId).HasColumnName("LanguageID");
			this.Property(t => t.Name).HasColumnName("Name");
			this.Property(t => t.DisplayName).HasColumnName("DisplayName");

			// Ассоциация со страной (1 - *)
			this
				.HasRequired(t => t.Country)
				.WithMany(t => t.CountryValues).HasForeignKey(d => d.OwnerId);
		}
	}
}
