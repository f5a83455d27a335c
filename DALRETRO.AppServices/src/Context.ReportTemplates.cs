/*
 * Loads, saves and deletes the user's report templates and their parameters through the EF
 * DbContext of a new unit of work on each call. Loaded templates are not tracked; their parameters
 * are re-sorted by ViewOrder into observable collections, linked back to the template and marked
 * Unchanged together with it. Saving inserts or updates the template by ID and replaces every
 * stored parameter with new rows copied from the template's parameters. Deleting removes the
 * parameters and then the template in one save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Reports;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// The user's report templates (Reports.ReportTemplates with their Reports.ReportParameters).
    /// </summary>
    public static partial class Context
    {
        /// <summary>The templates of the report type by name, each with its parameters in view order.</summary>
        public static ObservableCollection<ReportTemplate> GetReportTemplates(ReportType reportType)
        {
            // The enum is cast to int beforehand so the query compares the stored int column
            // against a plain value.
            int type = (int)reportType;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var templates = unitOfWork.GetDbContext().Set<ReportTemplate>()
                    .Include(t => t.Parameters)
                    .AsNoTracking()
                    .Where(t => t.ReportTypeInt == type)
                    .OrderBy(t => t.Name)
                    .ToList();
                foreach (var template in templates)
                {
                    // The loaded collection is replaced by an observable one sorted by ViewOrder.
                    template.Parameters = new ObservableCollection<ReportParameter>(template.Parameters.OrderBy(p => p.ViewOrder));
                    foreach (var parameter in template.Parameters)
                    {
                        // The back reference is set by hand, so each parameter points at the very
                        // template object returned.
                        parameter.Template = template;
                        parameter.State = PersistentState.Unchanged;
                    }
                    template.State = PersistentState.Unchanged;
                }
                return new ObservableCollection<ReportTemplate>(templates);
            }
        }

        /// <summary>
        /// Stores the template (added or changed) and replaces its stored parameters with the
        /// template's parameters.
        /// </summary>
        public static void SaveReportTemplate(ReportTemplate template)
        {
            Guid id = template.ID;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var context = unitOfWork.GetDbContext();
                // A template whose ID is not stored yet is added under that same ID, so one method
                // serves both new and changed templates.
                var stored = context.Set<ReportTemplate>().FirstOrDefault(t => t.ID == id);
                if (stored == null)
                {
                    stored = new ReportTemplate { ID = id };
                    context.Set<ReportTemplate>().Add(stored);
                }
                stored.Name = template.Name;
                stored.Comment = template.Comment;
                stored.ReportTypeInt = template.ReportTypeInt;
                stored.CreateDate = template.CreateDate;
                stored.ModifyDate = template.ModifyDate;
                stored.IsStandard = template.IsStandard;

                // Parameters are replaced rather than updated: every stored row of the template is
                // removed and the current ones are added as new rows.
                context.Set<ReportParameter>().RemoveRange(context.Set<ReportParameter>().Where(p => p.TemplateID == id));
                foreach (var parameter in template.Parameters)
                {
                    context.Set<ReportParameter>().Add(new ReportParameter
                    {
                        TemplateID = id,
                        Parameter = parameter.Parameter,
                        UserField = parameter.UserField,
                        SortIndex = parameter.SortIndex,
                        SortOrderInt = parameter.SortOrderInt,
                        ViewOrder = parameter.ViewOrder
                    });
                    // The caller's parameter objects are brought in line with what is stored:
                    // linked to the template ID and marked Unchanged.
                    parameter.TemplateID = id;
                    parameter.State = PersistentState.Unchanged;
                }
                // One SaveChanges stores the template, the removals and the additions together.
                context.SaveChanges();
            }
            // Set after the unit of work closes, so if the save throws, the template keeps its
            // state.
            template.State = PersistentState.Unchanged;
        }

        public static void DeleteReportTemplate(ReportTemplate template)
        {
            Guid id = template.ID;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var context = unitOfWork.GetDbContext();
                // Parameters are removed together with the template in the same save; an unknown
                // ID removes nothing.
                context.Set<ReportParameter>().RemoveRange(context.Set<ReportParameter>().Where(p => p.TemplateID == id));
                context.Set<ReportTemplate>().RemoveRange(context.Set<ReportTemplate>().Where(t => t.ID == id));
                context.SaveChanges();
            }
        }

        /// <summary>The sort orders a template's column can take.</summary>
        public static List<SortOrderItem> GetSortOrderList()
        {
            // A new list on each call, ascending first.
            return new List<SortOrderItem>
            {
                new SortOrderItem(SortOrder.Ascending, "Прямая"),
                new SortOrderItem(SortOrder.Descending, "Обратная")
            };
        }
    }
}
