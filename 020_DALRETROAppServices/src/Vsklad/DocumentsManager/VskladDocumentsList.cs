using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// The ready declarations stored in this database, for the documents manager list.
    /// </summary>
    public static class VskladDocumentsList
    {
        /// <summary>
        /// Declarations whose registration date lies in the range, both ends included; a document
        /// without a registration date is listed only when the range is open at both ends.
        /// </summary>
        public static List<DocInfo> GetDocInfos(DateTime start, DateTime stop)
        {
            bool open = start == DateTime.MinValue && stop == DateTime.MaxValue;
            using (var dbContext = new VskladDbContext())
            {
                List<Document> documents = dbContext.Set<Document>()
                    .Include(d => d.Products)
                    .Where(d => open || (d.GtdRegistryNumber2 >= start && d.GtdRegistryNumber2 <= stop))
                    .ToList();
                return documents
                    .OrderByDescending(d => d.GtdRegistryNumber2)
                    .Select(DocInfo.FromDocument)
                    .ToList();
            }
        }
    }
}
