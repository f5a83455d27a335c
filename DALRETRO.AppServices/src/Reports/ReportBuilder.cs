using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// Builds the Excel report of a document's products from a report template: one column per
    /// template parameter in the template's order, one row per product, sorted by the template's
    /// sort parameters.
    /// </summary>
    public abstract class ReportBuilder
    {
        /// <summary>
        /// The products the report lists.
        /// </summary>
        protected abstract IEnumerable<Product> GetProducts();

        /// <summary>
        /// Every parameter a report of this document can show: the named product parameters and
        /// the user fields.
        /// </summary>
        public virtual List<ReportParameter> GetAllReportParameters()
        {
            var parameters = System.Enum.GetValues(typeof(ParameterType)).Cast<ParameterType>()
                .Where(p => p != ParameterType.None && p != ParameterType.UserField && HasDescription(p) && HasValue(p))
                .Select(p => new ReportParameter { ParameterType = p, Name = Enumerations.GetEnumDescription(p) })
                .ToList();

            var userFields = Context.SessionManager?.UserFieldConfigurationManager?.Settings;
            if (userFields != null)
            {
                parameters.AddRange(userFields.Select(f => new ReportParameter
                {
                    ParameterType = ParameterType.UserField,
                    UserField = f.FieldName,
                    Name = f.Caption
                }));
            }
            return parameters;
        }

        /// <summary>
        /// The parameters not yet in the template.
        /// </summary>
        public List<ReportParameter> GetAvailableParameters(ReportTemplate template)
        {
            return GetAllReportParameters()
                .Where(p => !template.Parameters.Any(t => t.Parameter == p.Parameter && t.UserField == p.UserField))
                .ToList();
        }

        /// <summary>
        /// The report lists the group rows (virtual products) that GetProducts gives.
        /// </summary>
        protected virtual bool ListsGroupRows => false;

        public void Build(ReportTemplate template, string fileName)
        {
            var columns = template.Parameters.ToList();
            IEnumerable<Product> products = GetProducts().Where(p => ListsGroupRows || !p.IsVirtual);

            var rows = Sort(products, columns.Where(c => c.SortIndex.HasValue && c.SortOrderInt.HasValue).OrderBy(c => c.SortIndex)
                    .Select(c => ((Func<Product, object>)(p => p.GetValue(c.ParameterType, c.UserField)), c.SortOrder == SortOrder.Descending)))
                ?? products.OrderBy(p => p.OrderView).ToList();

            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Отчет");
                for (int c = 0; c < columns.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = string.IsNullOrEmpty(columns[c].Name) ? ParameterName(columns[c]) : columns[c].Name;
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < columns.Count; c++)
                    {
                        SetCell(sheet.Cell(r + 2, c + 1), rows[r].GetValue(columns[c].ParameterType, columns[c].UserField));
                    }
                }

                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>
        /// The rows ordered by each sort key in turn; null when there is no key.
        /// </summary>
        internal static List<T> Sort<T>(IEnumerable<T> rows, IEnumerable<(Func<T, object> Key, bool Descending)> keys)
        {
            IOrderedEnumerable<T> sorted = null;
            foreach (var (key, descending) in keys)
            {
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key) : rows.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            return sorted?.ToList();
        }

        /// <summary>
        /// Adds a sheet with a bold header row and one row per value array; null values leave the
        /// cell empty.
        /// </summary>
        internal static void AddSheet(XLWorkbook workbook, string name, string[] headers, IEnumerable<object[]> rows)
        {
            var sheet = workbook.Worksheets.Add(name);
            for (int c = 0; c < headers.Length; c++)
            {
                sheet.Cell(1, c + 1).Value = headers[c];
                sheet.Cell(1, c + 1).Style.Font.Bold = true;
            }

            int row = 2;
            foreach (var values in rows)
            {
                for (int c = 0; c < values.Length; c++)
                {
                    if (values[c] != null) sheet.Cell(row, c + 1).Value = values[c];
                }
                row++;
            }
            sheet.Columns().AdjustToContents();
        }

        private static string ParameterName(ReportParameter parameter)
        {
            return parameter.ParameterType == ParameterType.UserField ? parameter.UserField : Enumerations.GetEnumDescription(parameter.ParameterType);
        }

        private static bool HasDescription(ParameterType parameter)
        {
            var field = typeof(ParameterType).GetField(parameter.ToString());
            return field != null && field.IsDefined(typeof(DescriptionAttribute), false);
        }

        /// <summary>
        /// Whether a product gives a value of the parameter: Product.GetValue throws for the
        /// parameters of other data (presented documents, ENS TRU identifiers, ...).
        /// </summary>
        private static bool HasValue(ParameterType parameter)
        {
            try
            {
                new Product().GetValue(parameter);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void SetCell(IXLCell cell, object value)
        {
            switch (value)
            {
                case null:
                    break;
                case decimal number:
                    cell.Value = number;
                    break;
                case int number:
                    cell.Value = number;
                    break;
                case double number:
                    cell.Value = number;
                    break;
                case DateTime date:
                    cell.Value = date;
                    break;
                case bool flag:
                    cell.Value = flag ? "Да" : "Нет";
                    break;
                default:
                    // As text: a TN VED code such as 0101210000 keeps its leading zero.
                    cell.SetValue(value.ToString());
                    break;
            }
        }
    }
}
