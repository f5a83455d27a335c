using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.Cloud;
using DALRETRO.AppServices.PDServices;
using DALRETRO.Domain.Models.Documents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sector.Cloud.Models;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Members of the context for the warehouse, product documents, MNR, TN VED information and
    /// the cloud copies of documents.
    /// </summary>
    public static partial class Context
    {
        private static readonly JsonSerializer CloudSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });

        public static PDContext GetPDContext()
        {
            return new PDContext(SessionManager);
        }

        public static MNRServices.MNRContext GetMNRContext()
        {
            return new MNRServices.MNRContext(SessionManager);
        }

        public static TnvedInstructions.TnvedInstructionsContext GetTnvedInstructionsContext()
        {
            return new TnvedInstructions.TnvedInstructionsContext(SessionManager);
        }

        private static bool IsCloudSyncEnabled
        {
            get { return SessionManager?.UserSettingsManager?.VskladSettings?.SyncCloudEnabled == true; }
        }

        /// <summary>
        /// Saves the goods of the union locally and, when the cloud is on, to the cloud. A newer
        /// version in the cloud than the one the document was opened from is a conflict the
        /// resolver puts to the user.
        /// </summary>
        public static CloudSaveResult SaveLocalAndCloudGoodsTS(GoodsTS document, IConflictResolver resolver)
        {
            var result = new CloudSaveResult();
            if (IsCloudSyncEnabled)
            {
                Revision actual;
                try
                {
                    actual = GetActualRevision(document);
                }
                catch (Exception exception)
                {
                    actual = null;
                    result.IsError = true;
                    result.Error = exception.Message;
                }

                if (actual != null && actual.Version != (document.DocHeader.RevisionNum ?? 0))
                {
                    ConflictResult answer = CloudManager.Resolve(resolver, DocumentConflictType.CloudConflict, document,
                        actual.EventDate, actual.Version, actual.WorkPlace, actual.Comment);
                    switch (answer.ConflictResultType)
                    {
                        case ConflictResultType.CopySaveVariant:
                            result.IsCopy = true;
                            return result;
                        case ConflictResultType.GetCloudVariant:
                            SaveGoodsTSFromCloud(document);
                            return result;
                        case ConflictResultType.RewriteCloudVariant:
                        case ConflictResultType.GetLocalVariant:
                            break;
                        default:
                            result.IsCancel = true;
                            return result;
                    }
                }
            }

            SaveGoodsTS(document);

            if (IsCloudSyncEnabled && !result.IsError)
            {
                string bin = CloudManager.Bin;
                JToken value = JToken.FromObject(document, CloudSerializer);
                JToken header = JToken.FromObject(document.DocHeader, CloudSerializer);
                CloudResponse<Revision> saved = CloudManager.Call(client => client.SaveAsync<GoodsTS>(bin, document.DocHeader.ID,
                    document.DocHeader.EventDate, document.DocHeader.NumberView, value, header, 0, 0, Guid.Empty));
                if (saved.ResultCode == ResultCode.Ok && saved.Result != null)
                {
                    document.DocHeader.RevisionNum = saved.Result.Version;
                    document.DocHeader.RevisionDate = saved.Result.EventDate;
                    SaveGoodsTS(document);
                }
                else
                {
                    result.IsError = true;
                    result.Error = saved.ErrorMessage;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the local document with its actual cloud version.
        /// </summary>
        public static void SaveGoodsTSFromCloud(GoodsTS document)
        {
            string bin = CloudManager.Bin;
            CloudResponse<GoodsTS> loaded = CloudManager.Call(client => client.LoadDocAsync<GoodsTS>(bin, document.DocHeader.ID));
            if (loaded.ResultCode != ResultCode.Ok)
            {
                throw new Exception(loaded.ErrorMessage);
            }
            AssignFromCloud(document, loaded.Result);
            SaveGoodsTS(document);
        }

        /// <summary>
        /// Takes the cloud version into the document. The document keeps its own header (its ID is
        /// the cloud key), whose stored rows give way to the cloud ones.
        /// </summary>
        private static void AssignFromCloud(GoodsTS document, GoodsTS cloud)
        {
            DocHeader header = document.DocHeader;
            document.Assign(cloud);
            header.Products.Clear();
            header.Assign(cloud.DocHeader);
            document.DocHeader = header;
            MarkRowsLoaded(header);
        }

        /// <summary>
        /// The actual version of the document in the cloud; null when the cloud has none.
        /// </summary>
        public static Revision GetActualRevision(GoodsTS document)
        {
            CloudResponse<List<Revision>> revisions = CloudManager.GetRevisions(document.DocHeader.ID);
            if (revisions.ResultCode != ResultCode.Ok)
            {
                throw new Exception(revisions.ErrorMessage);
            }
            List<Revision> list = revisions.Result ?? new List<Revision>();
            return list.FirstOrDefault(r => r.IsActual) ?? list.OrderByDescending(r => r.Version).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the local document with a version from the cloud.
        /// </summary>
        public static bool RestoreGoodsTSFromRevision(GoodsTS document, Revision revision, out string messageError)
        {
            string bin = CloudManager.Bin;
            CloudResponse<GoodsTS> loaded = CloudManager.Call(client => client.LoadRevAsync<GoodsTS>(bin, revision.Id));
            if (loaded.ResultCode != ResultCode.Ok)
            {
                messageError = loaded.ErrorMessage;
                return false;
            }
            AssignFromCloud(document, loaded.Result);
            document.DocHeader.RevisionNum = revision.Version;
            document.DocHeader.RevisionDate = revision.EventDate;
            SaveGoodsTS(document);
            messageError = null;
            return true;
        }
    }
}
