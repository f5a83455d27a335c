using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices.Vsklad.CloudModels;
using DALRETRO.Domain.Models.Vsklad;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sector.Cloud;
using Sector.Cloud.Commands;
using Sector.Cloud.Models;
using Document = DALRETRO.Domain.Models.Vsklad.Document;

namespace DALRETRO.AppServices.Vsklad.DocumentsManager
{
    /// <summary>
    /// Warehouse documents kept locally and, when the user's setting asks for it, in the cloud
    /// store: saving with conflicts, versions, download and the trash.
    /// </summary>
    public static class DocumentsManagerContext
    {
        /// <summary>Status of a document in the cloud: in use.</summary>
        internal const int StatusActive = 0;
        /// <summary>Status of a document in the cloud: moved to the trash.</summary>
        private const int StatusTrash = 1;
        /// <summary>Status of a document in the cloud: deleted from the trash.</summary>
        private const int StatusDeleted = 2;

        private const int SyncPortion = 100;

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });

        private static bool IsCloudEnabled
        {
            get { return Context.SessionManager?.UserSettingsManager?.VskladSettings?.SyncCloudEnabled == true; }
        }

        /// <summary>
        /// Saves the document locally and to the cloud. Another document with the same number in
        /// the cloud is a conflict the resolver puts to the user.
        /// </summary>
        public static SaveDocumentResult SaveDocument(Document document, IConflictResolver resolver, string comment)
        {
            var result = new SaveDocumentResult { Document = document };
            string bin = CloudManager.Bin;

            if (IsCloudEnabled)
            {
                ExistsResponse exists = Call(client => client.ExistsAsync<Document>(bin, GetNumber(document)), result.CloudError);
                if (exists != null && exists.IsExists && exists.Document != null && exists.Document.RefId != document.ID)
                {
                    Revision revision = exists.LastRevision ?? new Revision();
                    ConflictResult answer = CloudManager.Resolve(resolver, DocumentConflictType.SaveWithDiffrentNumber, document,
                        revision.EventDate, revision.Version, revision.WorkPlace, revision.Comment);
                    result.ConflictResultType = answer.ConflictResultType;
                    switch (answer.ConflictResultType)
                    {
                        case ConflictResultType.CopySaveVariant:
                            document.GtdRegistryNumber1 = answer.GtdRegistryNumber1;
                            document.GtdRegistryNumber2 = answer.GtdRegistryNumber2;
                            document.GtdRegistryNumber3 = answer.GtdRegistryNumber3;
                            break;
                        case ConflictResultType.RewriteCloudVariant:
                        case ConflictResultType.GetLocalVariant:
                            break;
                        case ConflictResultType.GetCloudVariant:
                            result.Document = SaveDocumentFromCloud(exists.Document.RefId, result.CloudError, document.ID);
                            return result;
                        default:
                            result.IsCancel = true;
                            return result;
                    }
                    comment = answer.Comment ?? comment;
                }
            }

            VskladDataContext.DeleteDocumentByID(document.ID);
            VskladDataContext.SaveDocument(document, bin);
            CompareWithSaved(document, result);

            if (IsCloudEnabled && !result.CloudError.IsError)
            {
                JToken value = JToken.FromObject(document, Serializer);
                DocInfo header = DocInfo.FromDocument(document);
                Call(client => client.SaveAsync<Document>(bin, document.ID, DateTime.Now, GetNumber(document), value, header,
                    StatusActive, 0, Guid.Empty, comment ?? string.Empty), result.CloudError);
            }
            return result;
        }

        /// <summary>
        /// Loads the document from the cloud and saves it locally, over the local document
        /// <paramref name="replaceId"/> when given, else over the one with its own ID.
        /// </summary>
        public static Document SaveDocumentFromCloud(Guid id, CloudErrorInfo cloudError, Guid? replaceId = null)
        {
            string bin = CloudManager.Bin;
            Document document = Call(client => client.LoadDocAsync<Document>(bin, id), cloudError);
            if (document == null)
            {
                return null;
            }
            SaveLocal(document, replaceId ?? id);
            return document;
        }

        /// <summary>
        /// Loads a version of the document from the cloud and saves it locally over the document.
        /// </summary>
        public static Document SaveDocumentFromCloudByRev(RevisionDescription revision, CloudErrorInfo cloudError)
        {
            string bin = CloudManager.Bin;
            Document document = Call(client => client.LoadRevAsync<Document>(bin, revision.ID), cloudError);
            if (document == null)
            {
                return null;
            }
            SaveLocal(document, document.ID);
            return document;
        }

        public static List<RevisionDescription> GetRevisions(Guid docId, CloudErrorInfo cloudError)
        {
            string bin = CloudManager.Bin;
            List<Revision> revisions = Call(client => client.RevisionsAsync<Document>(bin, docId), cloudError);
            return revisions == null
                ? new List<RevisionDescription>()
                : revisions.OrderByDescending(r => r.Version).Select(r => new RevisionDescription(r)).ToList();
        }

        /// <summary>
        /// The actual version of the document in the cloud, or its latest; null when there is none.
        /// </summary>
        public static RevisionDescription GetActualRevision(Guid docId, CloudErrorInfo cloudError)
        {
            List<RevisionDescription> revisions = GetRevisions(docId, cloudError);
            return revisions.FirstOrDefault(r => r.IsActual) ?? revisions.FirstOrDefault();
        }

        /// <summary>
        /// ID of the cloud document with the registry number; empty when there is none.
        /// </summary>
        public static Guid GetDocumentIdByRegistryNumber(string gtdRegistryNumber1, DateTime? gtdRegistryNumber2,
            string gtdRegistryNumber3, string correctionNumber, CloudErrorInfo cloudError)
        {
            string bin = CloudManager.Bin;
            string number = new DocInfo
            {
                GtdRegistryNumber1 = gtdRegistryNumber1,
                GtdRegistryNumber2 = gtdRegistryNumber2,
                GtdRegistryNumber3 = gtdRegistryNumber3,
                CorrectionNumber = correctionNumber
            }.RegistryNumber;
            ExistsResponse exists = Call(client => client.ExistsAsync<Document>(bin, number), cloudError);
            return exists != null && exists.IsExists && exists.Document != null ? exists.Document.RefId : Guid.Empty;
        }

        /// <summary>
        /// Deletes the local document and moves its cloud copy to the trash.
        /// </summary>
        public static void DocumentToTrash(Guid id, CloudErrorInfo cloudError)
        {
            if (IsCloudEnabled)
            {
                string bin = CloudManager.Bin;
                Call(client => client.ChangeStatusAsync<Document>(bin, id, StatusTrash), cloudError);
                if (cloudError.IsError)
                {
                    return;
                }
            }
            VskladDataContext.DeleteDocumentByID(id);
        }

        public static void DeleteDocumentFromTrash(Guid id, CloudErrorInfo cloudError)
        {
            string bin = CloudManager.Bin;
            Call(client => client.ChangeStatusAsync<Document>(bin, id, StatusDeleted), cloudError);
        }

        /// <summary>
        /// Takes the document out of the trash and saves it locally again.
        /// </summary>
        public static Document RecoveryDocumentFromTrash(Guid id, CloudErrorInfo cloudError)
        {
            string bin = CloudManager.Bin;
            Call(client => client.ChangeStatusAsync<Document>(bin, id, StatusActive), cloudError);
            return cloudError.IsError ? null : SaveDocumentFromCloud(id, cloudError);
        }

        /// <summary>
        /// Headers of the cloud documents in the trash.
        /// </summary>
        public static List<DocInfo> GetDocsFromTrash()
        {
            return GetCloudHeaders().Where(h => h.Status == StatusTrash).Select(h =>
            {
                h.Header.SyncDocStatus = h.Status;
                return h.Header;
            }).ToList();
        }

        /// <summary>
        /// Headers of all the cloud documents with their status, read page by page; a cloud error
        /// is thrown.
        /// </summary>
        internal static List<SyncHeaders<DocInfo>> GetCloudHeaders()
        {
            string bin = CloudManager.Bin;
            var result = new List<SyncHeaders<DocInfo>>();
            for (int page = 0; ; page++)
            {
                int currentPage = page;
                SyncResult<DocInfo> portion = Task.Run(() => CloudManager.CreateClient().SyncAsync<DocInfo>(bin, 0, currentPage, SyncPortion, typeof(Document)))
                    .GetAwaiter().GetResult();
                result.AddRange(portion.Headers.Where(h => h.Header != null));
                if (portion.Headers.Count < SyncPortion)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the saved document back and records whether its products and sums match.
        /// </summary>
        private static void CompareWithSaved(Document document, SaveDocumentResult result)
        {
            Document saved = VskladDataContext.LoadDocument(document.ID);
            if (saved == null)
            {
                result.IsEqual = false;
                result.IsEqualMsg = "Документ не найден после сохранения.";
            }
            else if (saved.Products.Count != document.Products.Count)
            {
                result.IsEqual = false;
                result.IsEqualMsg = "Количество товаров после сохранения " + saved.Products.Count + " вместо " + document.Products.Count + ".";
            }
            else if (saved.Products.Sum(p => p.CustomsCost ?? 0m) != document.Products.Sum(p => p.CustomsCost ?? 0m))
            {
                result.IsEqual = false;
                result.IsEqualMsg = "Таможенная стоимость после сохранения отличается от сохраненной.";
            }
        }

        private static void SaveLocal(Document document, Guid replaceId)
        {
            foreach (Product product in document.Products)
            {
                product.Document = document;
            }
            VskladDataContext.DeleteDocumentByID(replaceId);
            VskladDataContext.SaveDocument(document, CloudManager.Bin);
        }

        private static string GetNumber(Document document)
        {
            return DocInfo.FromDocument(document).RegistryNumber;
        }

        /// <summary>
        /// Runs a cloud call; an error is written to <paramref name="cloudError"/> and gives the
        /// default value.
        /// </summary>
        private static T Call<T>(Func<CloudClient, Task<T>> call, CloudErrorInfo cloudError)
        {
            try
            {
                return Task.Run(() => call(CloudManager.CreateClient())).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                cloudError.Set(exception);
                return default(T);
            }
        }
    }
}
