using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// The Excel report of a declaration for a KEDEN transit declaration: the goods as they go into
    /// the declaration, the products of an ungrouped document or the top-level group rows of a
    /// grouped one.
    /// </summary>
    public class FormatDTKedenTransitReportBuilder : ReportBuilder
    {
        private readonly FormatDt document;

        public FormatDTKedenTransitReportBuilder(FormatDt document) { this.document = document; }

        protected override bool ListsGroupRows => true;

        protected override IEnumerable<Product> GetProducts()
        {
            return document.GroupingType == FormatDTGroupType.UnGroup
                ? document.Items
                : document.GroupItems.Where(p => !p.ParentKeyId.HasValue);
        }
    }
}
