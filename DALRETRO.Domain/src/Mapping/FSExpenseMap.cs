using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Mapping
{
    public class FSExpenseMap : EntityTypeConfiguration<FSExpense>
    {
        public FSExpenseMap()
        {
            HasKey(t => t.ID);

            ToTable("FSExpense", "Documents");
            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.HeaderId).HasColumnName("HeaderID");

            // Deleting the header cascades to the document.
            HasOptional(t => t.DocHeader).WithMany(p => p.FSExpenses).HasForeignKey(d => d.HeaderId).WillCascadeOnDelete();

            // The expense is written off against one FormatDt.
            HasOptional(t => t.FormatDt).WithMany().HasForeignKey(d => d.FormatDtID);
        }
    }
}
