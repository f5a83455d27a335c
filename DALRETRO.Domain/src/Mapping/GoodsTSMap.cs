/*
 * Maps GoodsTS to Documents.GoodsTS, keyed by ID, including the optional DocHeader relation
 * through HeaderID and the header's GoodsTSList.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class GoodsTSMap : EntityTypeConfiguration<GoodsTS>
    {
        public GoodsTSMap()
        {
            HasKey(t => t.ID);

            ToTable("GoodsTS", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");
            Property(t => t.InvCostCurrencyId).HasColumnName("InvCostCurrencyID");
            Property(t => t.CurrencyRate).HasColumnName("CurrencyRate");
            Property(t => t.CustomsProcedure).HasColumnName("CustomsProcedure");
            Property(t => t.DocumentStatus).HasColumnName("DocumentStatus");
            // ExpressionsMap is stored in a column named Expressions, not in one named after the
            // property.
            Property(t => t.ExpressionsMap).HasColumnName("Expressions");
            // CurrencyRate becomes decimal(11,4), which allows up to 7 integer digits and 4
            // fractional ones, so a fifth decimal place does not fit.
            Property(t => t.CurrencyRate).HasPrecision(11, 4);
            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.GoodsTSList).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();
        }
    }
}
