using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Vsklad;
using Sector.Cloud.Models;
using Document = DALRETRO.Domain.Models.Vsklad.Document;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// The ready declarations stored in this database, for the documents manager list; with the
    /// cloud on, also those kept only in the cloud store.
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
            List<DocInfo> docInfos;
            using (var dbContext = new VskladDbContext())
            {
                List<Document> documents = dbContext.Set<Document>()
                    .Include(d => d.Products)
                    .Where(d => open || (d.GtdRegistryNumber2 >= start && d.GtdRegistryNumber2 <= stop))
                    .ToList();
                docInfos = documents
                    .Select(DocInfo.FromDocument)
                    .ToList();
            }
            if (Context.SessionManager?.UserSettingsManager?.VskladSettings?.SyncCloudEnabled == true)
            {
                docInfos = WithCloud(docInfos, start, stop);
            }
            return docInfos
                .OrderByDescending(d => d.GtdRegistryNumber2)
                .ToList();
        }

        /// <summary>
        /// Sets the cloud status of the local rows and adds the documents in use that are only in
        /// the cloud, in the same date range. A local document whose cloud header differs from its
        /// own is not synchronised. When the cloud cannot be read, the local rows stay as they are.
        /// </summary>
        internal static List<DocInfo> WithCloud(List<DocInfo> docInfos, DateTime start, DateTime stop)
        {
            bool open = start == DateTime.MinValue && stop == DateTime.MaxValue;
            List<SyncHeaders<DocInfo>> headers;
            try
            {
                headers = DocumentsManagerContext.GetCloudHeaders();
            }
            catch (Exception)
            {
                return docInfos;
            }
            var cloud = new Dictionary<Guid, DocInfo>();
            foreach (SyncHeaders<DocInfo> h in headers)
            {
                if (h.Status == DocumentsManagerContext.StatusActive)
                {
                    cloud[h.Header.ID] = h.Header;
                }
                else
                {
                    cloud.Remove(h.Header.ID);
                }
            }

            foreach (DocInfo docInfo in docInfos)
            {
                DocInfo header;
                if (cloud.TryGetValue(docInfo.ID, out header))
                {
                    docInfo.SyncDocStatus = (int)(IsSame(docInfo, header) ? SyncStatus.Sync : SyncStatus.NotSync);
                    cloud.Remove(docInfo.ID);
                }
                else
                {
                    docInfo.SyncDocStatus = (int)SyncStatus.Local;
                }
            }
            foreach (DocInfo header in cloud.Values)
            {
                header.SyncDocStatus = (int)SyncStatus.Cloud;
            }
            return docInfos
                .Concat(cloud.Values.Where(d => open || (d.GtdRegistryNumber2 >= start && d.GtdRegistryNumber2 <= stop)))
                .ToList();
        }

        private static bool IsSame(DocInfo local, DocInfo cloud)
        {
            return local.DocumentType == cloud.DocumentType &&
                   local.RegistryNumber == cloud.RegistryNumber &&
                   local.CustomsProcedure == cloud.CustomsProcedure &&
                   local.CustomsModeCode == cloud.CustomsModeCode &&
                   local.TotalCustCost == cloud.TotalCustCost &&
                   local.ContractCurrencyCode == cloud.ContractCurrencyCode &&
                   local.DTComment == cloud.DTComment &&
                   local.Consignor == cloud.Consignor &&
                   local.Consignee == cloud.Consignee;
        }
    }
}
