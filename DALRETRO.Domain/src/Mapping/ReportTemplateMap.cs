/*
 * Maps ReportTemplate to Reports.ReportTemplates. It requires a name, a report type, a creation
 * date and the standard flag, and leaves the comment and the modification date optional.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.Domain.Mapping
{
    public class ReportTemplateMap : EntityTypeConfiguration<ReportTemplate>
    {
        public ReportTemplateMap()
        {
            HasKey(t => t.ID);

            // Name is capped at 100 characters, so a longer name fails validation on save.
            Property(t => t.Name).IsRequired().HasMaxLength(100);
            // IsFixedLength makes Comment a fixed-width 250-character column, so a stored comment
            // comes back padded with trailing spaces to 250 characters.
            Property(t => t.Comment).IsFixedLength().HasMaxLength(250);
            Property(t => t.ReportTypeInt).IsRequired();
            Property(t => t.CreateDate).IsRequired();
            Property(t => t.IsStandard).IsRequired();

            ToTable("ReportTemplates", "Reports");

            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.Name).HasColumnName("Name");
            Property(t => t.Comment).HasColumnName("Comment");
            // The property ReportTypeInt holds the value of the ReportType column.
            Property(t => t.ReportTypeInt).HasColumnName("ReportType");
            Property(t => t.CreateDate).HasColumnName("CreateDate");
            Property(t => t.ModifyDate).HasColumnName("ModifyDate");
            Property(t => t.IsStandard).HasColumnName("IsStandard");
        }
    }
}
