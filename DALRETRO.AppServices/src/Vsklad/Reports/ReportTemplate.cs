/*
 * Holds a report template as the report master edits it, and converts it to and from the stored
 * domain template. DalretroFormatToNativeFormat reads a stored template with its parameters
 * ordered by ViewOrder. NativeFormatToDalretroFormat writes them back with ViewOrder taken from
 * their position in Parameters, so the list order is the column order across a save and a load.
 * Assign copies another template into this instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// A saved set of report columns of the warehouse document.
    /// </summary>
    public class ReportTemplate
    {
        /// <summary>
        /// A new template gets a fresh ID, is marked new, is dated now in local time, and starts
        /// with an empty parameter list, so Parameters can be filled without further setup.
        /// </summary>
        public ReportTemplate()
        {
            ID = Guid.NewGuid();
            IsNew = true;
            CreateDate = DateTime.Now;
            Parameters = new ObservableCollection<ParameterInfo>();
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public ReportType ReportType { get; set; }

        public int DocumentType { get; set; }

        public bool IsBaseReport { get; set; }

        public bool IsNew { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime? ModifyDate { get; set; }

        public ObservableCollection<ParameterInfo> Parameters { get; set; }

        /// <summary>
        /// Overwrites every field with the given template's, ID and IsNew included. Parameters
        /// keeps its own collection object: it is cleared and refilled with the Clone() of each
        /// source parameter rather than the source's objects, so bindings to this collection stay
        /// attached.
        /// </summary>
        public void Assign(ReportTemplate template)
        {
            ID = template.ID;
            Name = template.Name;
            ReportType = template.ReportType;
            DocumentType = template.DocumentType;
            IsBaseReport = template.IsBaseReport;
            IsNew = template.IsNew;
            CreateDate = template.CreateDate;
            ModifyDate = template.ModifyDate;
            Parameters.Clear();
            foreach (ParameterInfo parameter in template.Parameters)
            {
                Parameters.Add(parameter.Clone());
            }
        }

        /// <summary>
        /// A stored template of the warehouse reports; its columns in their view order.
        /// </summary>
        public static ReportTemplate DalretroFormatToNativeFormat(Domain.Models.Reports.ReportTemplate template)
        {
            // ReportType is always Excel here, the stored document type is not read, and IsNew is
            // false because the template comes from storage; GetAllReportTemplates sets
            // DocumentType afterwards.
            var result = new ReportTemplate
            {
                ID = template.ID,
                Name = template.Name,
                ReportType = ReportType.Excel,
                IsBaseReport = template.IsStandard,
                IsNew = false,
                CreateDate = template.CreateDate,
                ModifyDate = template.ModifyDate,
            };
            // Ordering by ViewOrder restores the saved column order. A null SortOrderInt is read
            // as 0, and both enums are cast from the stored integers.
            foreach (ReportParameter parameter in template.Parameters.OrderBy(p => p.ViewOrder))
            {
                result.Parameters.Add(new ParameterInfo
                {
                    Parameter = (Domain.Enum.VskladParameterType)parameter.Parameter,
                    UserField = parameter.UserField,
                    Name = parameter.Name,
                    SortIndex = parameter.SortIndex,
                    SortOrder = (Domain.Enum.SortOrder)(parameter.SortOrderInt ?? 0),
                });
            }
            return result;
        }

        /// <summary>
        /// The template as the program stores it: parameters in their column order.
        /// </summary>
        public Domain.Models.Reports.ReportTemplate NativeFormatToDalretroFormat()
        {
            // Always stored with the VskladGTD report type, the type GetAllReportTemplates filters
            // on; the ReportType and DocumentType of this template are not written.
            var result = new Domain.Models.Reports.ReportTemplate
            {
                ID = ID,
                Name = Name,
                ReportTypeInt = (int)Domain.Enum.ReportType.VskladGTD,
                CreateDate = CreateDate,
                ModifyDate = ModifyDate,
                IsStandard = IsBaseReport,
            };
            // ViewOrder counts up from 0 in list order, so three parameters get 0, 1 and 2; each
            // call also gives every stored parameter a new ID.
            int order = 0;
            foreach (ParameterInfo parameter in Parameters)
            {
                result.Parameters.Add(new ReportParameter
                {
                    ID = Guid.NewGuid(),
                    TemplateID = ID,
                    Parameter = (int)parameter.Parameter,
                    UserField = parameter.UserField,
                    Name = parameter.Name,
                    SortIndex = parameter.SortIndex,
                    SortOrderInt = (int)parameter.SortOrder,
                    ViewOrder = order++,
                });
            }
            return result;
        }
    }
}
