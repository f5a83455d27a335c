/*
 * Maps ReportParameter to Reports.ReportParameters. Each row ties a parameter to a template and
 * carries sort and view ordering.
 */
using System.Data.Entity.ModelConfiguration;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.Domain.Mapping
{
    public class ReportParameterMap : EntityTypeConfiguration<ReportParameter>
    {
        public ReportParameterMap()
        {
            HasKey(t => t.ID);

            // TemplateID and Parameter must be set.
            Property(t => t.TemplateID).IsRequired();
            Property(t => t.Parameter).IsRequired();
            // UserField is optional but limited to 50 characters.
            Property(t => t.UserField).HasMaxLength(50);

            ToTable("ReportParameters", "Reports");

            Property(t => t.ID).HasColumnName("ID");
            Property(t => t.TemplateID).HasColumnName("TemplateID");
            Property(t => t.Parameter).HasColumnName("Parameter");
            Property(t => t.UserField).HasColumnName("UserField");
            Property(t => t.SortIndex).HasColumnName("SortIndex");
            // The property SortOrderInt, not one named SortOrder, is what is stored in the
            // SortOrder column.
            Property(t => t.SortOrderInt).HasColumnName("SortOrder");
            Property(t => t.ViewOrder).HasColumnName("ViewOrder");
        }
    }
}
