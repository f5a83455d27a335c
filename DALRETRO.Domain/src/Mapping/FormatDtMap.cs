/*
 * Configures storage of FormatDt entities in Documents.FormatDT: the key, ID columns for the
 * header, regime, countries and currency, the grouping and import settings, ten visible and title
 * pairs for additional expenses, and an optional link to DocHeader. This map configures a
 * navigation only for HeaderID. Deleting a DocHeader cascades to its FormatDT rows.
 */
using System.Data.Entity.ModelConfiguration;

using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
	public class FormatDtMap : EntityTypeConfiguration<FormatDt>
	{
		public FormatDtMap()
		{
			// Простой ключ
			HasKey(t => t.ID);

			// Table & Column Mappings
			this.ToTable("FormatDT", "Documents");
			this.Property(t => t.ID).HasColumnName("ID");
			// HeaderID is the foreign key of the optional DocHeader association at the end; a null
			// value leaves the row without a header, and a deleted header takes its FormatDT rows
			// with it.
			this.Property(t => t.HeaderId).HasColumnName("HeaderID");
			this.Property(t => t.GtdRegimeId).HasColumnName("GtdRegimeID");
			this.Property(t => t.SrcCountryId).HasColumnName("SrcCountryID");
			this.Property(t => t.DstCountryId).HasColumnName("DstCountryID");
			this.Property(t => t.ContrCountryId).HasColumnName("ContrCountryID");
			this.Property(t => t.InvCostCurrencyId).HasColumnName("InvCostCurrencyID");
			// GroupingTypeInt and ExpressionsMap are stored under column names that differ from
			// their property names, GroupingType and Expressions.
			this.Property(t => t.GroupingTypeInt).HasColumnName("GroupingType");
			this.Property(t => t.CombineSameProducts).HasColumnName("CombineSameProducts");
			this.Property(t => t.ExpressionsMap).HasColumnName("Expressions");
			this.Property(t => t.ImportSchemaTag).HasColumnName("ImportSchemaTag");

			// Table & Column Mappings
			this.Property(t => t.VisibleAddExpenses1).HasColumnName("VisibleAddExpenses1");
			this.Property(t => t.VisibleAddExpenses2).HasColumnName("VisibleAddExpenses2");
			this.Property(t => t.VisibleAddExpenses3).HasColumnName("VisibleAddExpenses3");
			this.Property(t => t.VisibleAddExpenses4).HasColumnName("VisibleAddExpenses4");
			this.Property(t => t.VisibleAddExpenses5).HasColumnName("VisibleAddExpenses5");
			this.Property(t => t.VisibleAddExpenses6).HasColumnName("VisibleAddExpenses6");
			this.Property(t => t.VisibleAddExpenses7).HasColumnName("VisibleAddExpenses7");
			this.Property(t => t.VisibleAddExpenses8).HasColumnName("VisibleAddExpenses8");
			this.Property(t => t.VisibleAddExpenses9).HasColumnName("VisibleAddExpenses9");
			this.Property(t => t.VisibleAddExpenses10).HasColumnName("VisibleAddExpenses10");

			// Each TitleAddExpensesN column pairs with VisibleAddExpensesN above, numbered 1 to
			// 10, so adding an eleventh expense needs a property and a mapping line in both
			// groups.
			this.Property(t => t.TitleAddExpenses1).HasColumnName("TitleAddExpenses1");
			this.Property(t => t.TitleAddExpenses2).HasColumnName("TitleAddExpenses2");
			this.Property(t => t.TitleAddExpenses3).HasColumnName("TitleAddExpenses3");
			this.Property(t => t.TitleAddExpenses4).HasColumnName("TitleAddExpenses4");
			this.Property(t => t.TitleAddExpenses5).HasColumnName("TitleAddExpenses5");
			this.Property(t => t.TitleAddExpenses6).HasColumnName("TitleAddExpenses6");
			this.Property(t => t.TitleAddExpenses7).HasColumnName("TitleAddExpenses7");
			this.Property(t => t.TitleAddExpenses8).HasColumnName("TitleAddExpenses8");
			this.Property(t => t.TitleAddExpenses9).HasColumnName("TitleAddExpenses9");
			this.Property(t => t.TitleAddExpenses10).HasColumnName("TitleAddExpenses10");

			this.Property(t => t.RegNum1).HasColumnName("RegNum1");
			this.Property(t => t.RegNum3).HasColumnName("RegNum3");
			this.Property(t => t.ExpenseDate).HasColumnName("ExpenseDate");

			this.Property(t => t.IsHeld).HasColumnName("IsHeld");

			this.Property(t => t.FreeStoreID).HasColumnName("FreeStoreID");
			this.Property(t => t.OrderNumber).HasColumnName("OrderNumber");
			this.Property(t => t.Consignor).HasColumnName("Consignor");
			// MarkingItemsJson is explicitly optional, so the column accepts null and EF will not
			// reject a FormatDt whose value is null.
			this.Property(t => t.MarkingItemsJson).HasColumnName("MarkingItemsJson").IsOptional();
			this.Property(t => t.IsWriteOffSpec).HasColumnName("IsWriteOffSpec");

            // Ассоциация с Header (1 - *)
            this
                .HasOptional(t => t.DocHeader)
                .WithMany(t => t.FormatDTs).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete(true);

        }
	}
}
