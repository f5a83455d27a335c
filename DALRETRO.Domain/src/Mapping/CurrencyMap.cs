/*
 * Maps Currency entities to Catalogs.Currencies; unlike the value maps beside it, this map
 * declares no associations and constrains only Code and Alpha3.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Mapping
{
	public class CurrencyMap : EntityTypeConfiguration<Currency>
	{
		public CurrencyMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Properties
			this.Property(t => t.Code).IsRequired().IsFixedLength().HasMaxLength(3);
			// IsFixedLength with length 3 gives a fixed-width column, so shorter values are padded
			// to three characters by the database; Alpha3 is not marked required, so it may be
			// null while Code may not.
			this.Property(t => t.Alpha3).IsFixedLength().HasMaxLength(3);

			// Table & Column Mappings
			this.ToTable("Currencies", "Catalogs");
			this.Property(t => t.ID).HasColumnName("ID");
			this.Property(t => t.Code).HasColumnName("Code");
			this.Property(t => t.Alpha3).HasColumnName("Alpha3");
			this.Property(t => t.OrderView).HasColumnName("OrderView");
			this.Property(t => t.IsEnabled).HasColumnName("IsEnabled");
			this.Property(t => t.IsDeleted).HasColumnName("IsDeleted");
			this.Property(t => t.BeginDate).HasColumnName("BeginDate");
			this.Property(t => t.EndDate).HasColumnName("EndDate");
		}
	}
}
