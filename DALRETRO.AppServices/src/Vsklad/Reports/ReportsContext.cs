/*
 * Supplies the report master with its lists and writes the output files. GetAllReportParameters
 * builds the offered columns from the VskladParameterType enum, and GetAvailableParameters removes
 * those a template already uses. GetAllReportTemplates puts a built-in XML export ahead of the
 * templates read from the database. CreateReport sends an XML template to XmlReport and any other
 * to ExcelReport. Export1C writes every product with each offered parameter that has a value,
 * reading values through ReportRows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// Parameters offered for the reports of a warehouse document, and its export for 1C.
    /// </summary>
    public static class ReportsContext
    {
        /// <summary>
        /// Every parameter of a warehouse product, titled by its description, in the order of
        /// their codes. The document is the one the report is made for.
        /// </summary>
        public static List<ParameterInfo> GetAllReportParameters(Document document, bool sortByCode)
        {
            // Leaves out None and UserField and keeps only values below ProductID, so ProductID
            // and any member numbered above it are never offered; each name comes from the
            // member's Description attribute or, without one, the member name.
            IEnumerable<ParameterInfo> parameters = Enum.GetValues(typeof(VskladParameterType))
                .Cast<VskladParameterType>()
                .Where(p => p != VskladParameterType.None && p != VskladParameterType.UserField && p < VskladParameterType.ProductID)
                .Select(p => new ParameterInfo { Parameter = p, Name = GetDescription(p) });
            // With sortByCode the list follows the enum's integer values; otherwise it follows the
            // displayed names, compared by the default string comparer.
            return sortByCode ? parameters.OrderBy(p => (int)p.Parameter).ToList() : parameters.OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// The parameters not chosen in the template yet.
        /// </summary>
        public static ObservableCollection<ParameterInfo> GetAvailableParameters(ReportTemplate reportTemplate, Document document)
        {
            // Matching is by parameter type only, so a type already in the template is hidden
            // whatever its name or sort; the rest keep code order.
            var chosen = new HashSet<VskladParameterType>(reportTemplate.Parameters.Select(p => p.Parameter));
            return new ObservableCollection<ParameterInfo>(GetAllReportParameters(document, true).Where(p => !chosen.Contains(p.Parameter)));
        }

        /// <summary>
        /// The standard XML export followed by the stored templates of the warehouse reports.
        /// </summary>
        public static ObservableCollection<ReportTemplate> GetAllReportTemplates(Document document)
        {
            // The XML export always comes first, with Guid.Empty as its ID and IsBaseReport set;
            // it is built here on each call and is not read from the database.
            var result = new ObservableCollection<ReportTemplate>
            {
                new ReportTemplate
                {
                    ID = Guid.Empty,
                    Name = "Выгрузка документа в XML",
                    ReportType = ReportType.Xml,
                    DocumentType = document.DocumentType,
                    IsBaseReport = true,
                    IsNew = false,
                },
            };
            // The unit of work is open only for the read. Include loads each template's parameters
            // with it, and ToList finishes reading before the unit of work is disposed.
            using (var unitOfWork = new UnitOfWork(Context.SessionManager))
            {
                int vskladType = (int)Domain.Enum.ReportType.VskladGTD;
                foreach (Domain.Models.Reports.ReportTemplate template in unitOfWork.GetDbContext()
                    .Set<Domain.Models.Reports.ReportTemplate>().Include(t => t.Parameters)
                    .Where(t => t.ReportTypeInt == vskladType).OrderBy(t => t.Name).ToList())
                {
                    ReportTemplate native = ReportTemplate.DalretroFormatToNativeFormat(template);
                    // Each stored template takes the document type of the document being reported.
                    native.DocumentType = document.DocumentType;
                    result.Add(native);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the report of the template for the document to the file.
        /// </summary>
        public static void CreateReport(Document document, ReportTemplate template, string fileName, bool errorsExists)
        {
            // Only the Xml type goes to XmlReport, which takes neither the template's columns nor
            // errorsExists; Excel and any other value go to ExcelReport.
            if (template.ReportType == ReportType.Xml)
            {
                XmlReport.SaveReport(document, fileName);
            }
            else
            {
                ExcelReport.SaveReport(document, template, fileName, errorsExists);
            }
        }

        /// <summary>
        /// Returns a new list each call with the two sort orders, ascending then descending, and
        /// their captions.
        /// </summary>
        public static List<SortOrderItem> GetSortOrderList()
        {
            return new List<SortOrderItem>
            {
                new SortOrderItem { SortOrder = SortOrder.Ascending, Name = "По возрастанию" },
                new SortOrderItem { SortOrder = SortOrder.Descending, Name = "По убыванию" },
            };
        }

        /// <summary>
        /// Writes the document for the 1C processing: the registry number and parties, and every
        /// product with each parameter that has a value.
        /// </summary>
        public static void Export1C(Document document, string fileName)
        {
            // Uses the same offered parameters as the report master in code order, so the child
            // elements of each Product follow the enum values.
            List<ParameterInfo> parameters = GetAllReportParameters(document, true);
            var products = new XElement("Products");
            // Products are written in Key order; ParentKey, when set, ties a position to its goods
            // item's Key.
            foreach (Product product in document.Products.OrderBy(p => p.Key))
            {
                var item = new XElement("Product",
                    new XAttribute("Key", product.Key),
                    product.ParentKey == null ? null : new XAttribute("ParentKey", product.ParentKey.Value),
                    new XAttribute("ProductType", (int)product.ProductType));
                foreach (ParameterInfo parameter in parameters)
                {
                    object value = ReportRows.GetValue(document, product, parameter.Parameter);
                    string text = ReportRows.Format(value);
                    // A parameter whose formatted value is null or empty gets no element, so a
                    // reader must take a missing element as no value; element names are the enum
                    // member names.
                    if (!string.IsNullOrEmpty(text))
                    {
                        item.Add(new XElement(parameter.Parameter.ToString(), text));
                    }
                }
                products.Add(item);
            }

            // Null procedure and parties are written as empty strings, and the registry number
            // comes from ReportRows; XDocument.Save replaces an existing file.
            new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("VskladDocument",
                    new XElement("ID", document.ID),
                    new XElement("DTNumber", ReportRows.GetRegistryNumber(document)),
                    new XElement("DocumentType", document.DocumentType),
                    new XElement("CustomsProcedure", document.CustomsProcedure ?? string.Empty),
                    new XElement("Consignor", document.Consignor ?? string.Empty),
                    new XElement("Consignee", document.Consignee ?? string.Empty),
                    products)).Save(fileName);
        }

        private static string GetDescription(VskladParameterType parameter)
        {
            // Looks up the enum member's field by its name; when there is no such field or no
            // Description attribute, the member name is used.
            FieldInfo field = typeof(VskladParameterType).GetField(parameter.ToString());
            var attribute = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? parameter.ToString() : attribute.Description;
        }
    }
}
