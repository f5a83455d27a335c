/*
 * Caches FreeStore rows in a list sorted by Code and in dictionaries keyed by ID and by Code. The
 * cache is loaded through a UnitOfWork at construction and after each Save, and Reloaded is raised
 * each time. AllowDelete and AllowEditCode query the document repositories for documents that
 * refer to a store before it is removed or its code is changed. IsUniqueCode asks the database
 * rather than the cache. Save and Delete write to [Catalogs].[FreeStores] through SQL commands on
 * the session's connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Catalogs;


namespace DALRETRO.Domain.Catalog.Internal
{
    /// <summary>
    /// Справочник беспошлинного магазина
    /// </summary>
    public class FreeStoreCatalog
    {
        private readonly SessionManager session;

        /// <summary>
        /// The list holds the rows in Code order and is replaced on every Reload.
        /// </summary>
        private List<FreeStore> list;

        private Dictionary<Guid, FreeStore> dictID = new Dictionary<Guid, FreeStore>();
        private Dictionary<string, FreeStore> dictCode = new Dictionary<string, FreeStore>();

        public FreeStoreCatalog(SessionManager session)
        {
            this.session = session;
            Reload();
        }

        public event EventHandler Reloaded;

        public void Reload()
        {
            using (UnitOfWork unitOfWork = new UnitOfWork(session, true))
            {
                // The order by Code set here is the order GetFreeStores returns.
                list = unitOfWork.Context.Set<FreeStore>().OrderBy(a => a.Code).ToList();

                dictID = list.ToDictionary(e => e.ID, e => e);
                // ToDictionary throws ArgumentException on a repeated Code or ID, and Reloaded is
                // then not raised.
                dictCode = list.ToDictionary(e => e.Code, e => e);
            }

            if (Reloaded != null)
                Reloaded(this, new EventArgs());
        }

        public ObservableCollection<FreeStore> GetFreeStores()
        {
            // This is a new collection over the cached objects, so adding or removing items does
            // not touch the cache, but editing an item edits the cached object itself.
            return new ObservableCollection<FreeStore>(list);
        }

        public FreeStore CreateFreeStore()
        {
            return new FreeStore()
            {
                Code = "",
                Name = ""
            };
        }

        /// <summary>
        /// Any document that is not marked deleted blocks deletion, whether or not it is held. The
        /// checks cover FS receipts, FS expenses, CS receipts and FormatDt documents of type
        /// ChangeFreeStore. The first hit returns false, and the using block still disposes the
        /// unit of work.
        /// </summary>
        public bool AllowDelete(FreeStore freeStore)
        {
            using (var unitOfWork = new UnitOfWork(session, false))
            {
                if (unitOfWork.FSReceiptRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.DocHeader.IsDeleted == false).Count > 0)
                    return false;
                if (unitOfWork.FSExpenseRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.DocHeader.IsDeleted == false).Count > 0)
                    return false;
                if (unitOfWork.CSReceiptRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.DocHeader.IsDeleted == false).Count > 0)
                    return false;
                // Only FormatDt documents of the ChangeFreeStore type are counted here; other
                // FormatDt types that point at the store do not block deletion.
                if (unitOfWork.FormatDtRepository().GetDocuments(a => a.DocHeader.DocTypeInt == (int)DocType.ChangeFreeStore && a.FreeStoreID == freeStore.ID && a.DocHeader.IsDeleted == false).Count > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Code editing is refused when held FS receipts, FS expenses, CS receipts or
        /// change-free-store documents refer to the store.
        /// </summary>
        public bool AllowEditCode(FreeStore freeStore)
        {
            using (var unitOfWork = new UnitOfWork(session, false))
            {
                // Unlike AllowDelete, only IsHeld is tested here and the deleted flag is not, so a
                // held document marked deleted still blocks the edit.
                if (unitOfWork.FSReceiptRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.IsHeld == true).Count > 0)
                    return false;
                if (unitOfWork.FSExpenseRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.IsHeld == true).Count > 0)
                    return false;
                if (unitOfWork.CSReceiptRepository().GetDocuments(a => a.FreeStoreID == freeStore.ID && a.IsHeld == true).Count > 0)
                    return false;
                if (unitOfWork.FormatDtRepository().GetDocuments(a => a.DocHeader.DocTypeInt == (int)DocType.ChangeFreeStore && a.FreeStoreID == freeStore.ID && a.IsHeld == true).Count > 0)
                    return false;
            }
            return true;
        }

        public bool IsUniqueCode(string code)
        {
            // A null or blank code is reported as not unique.
            if (code == null || code.Trim().Length == 0)
                return false;
            code = code.Trim();
            using (var context = new UnitOfWork(session, true))
            {
                // This queries the database directly, so it also sees rows saved since the last
                // reload. An existing store checked against its own unchanged code gets false.
                return !context.Context.Set<FreeStore>().Any(a => string.Compare(a.Code, code, true) == 0);
            }
        }

        public FreeStore GetFreeStoreByID(Guid id)
        {
            FreeStore freeStore;

            // An unknown id returns null.
            if (dictID.TryGetValue(id, out freeStore))
            {
                return freeStore;
            }

            return null;
        }

        public void Delete(FreeStore freeStore)
        {
            // Only the row is deleted. Reload is not called, so the cache and the Reloaded
            // listeners keep the store until the next Reload or Save.
            using (var cmd = session.Connection.CreateCommand())
            {
                cmd.CommandText = "delete [Catalogs].[FreeStores] where [ID]=@ID";
                cmd.Parameters.AddWithValue("@ID", freeStore.ID);
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(FreeStore freeStore)
        {
            // Reload runs in finally, so the cache is refreshed even if a command fails, and the
            // exception still propagates.
            try
            {
                bool exist;
                using (var cmd = session.Connection.CreateCommand())
                {
                    cmd.CommandText = "select count(id) from [Catalogs].[FreeStores] where ID=@ID";
                    cmd.Parameters.AddWithValue("@ID", freeStore.ID);
                    // A count above zero selects the update; otherwise a new row is inserted with
                    // the object's own ID.
                    exist = (int)cmd.ExecuteScalar() > 0;
                }

                if (exist)
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        cmd.CommandText = "update [Catalogs].[FreeStores] set [Code]=@Code, [Name]=@Name, [OrderNumber]=@OrderNumber, [FreeStoreType]=@FreeStoreType where [ID]=@ID";
                        cmd.Parameters.AddWithValue("@ID", freeStore.ID);
                        cmd.Parameters.AddWithValue("@Code", freeStore.Code);
                        cmd.Parameters.AddWithValue("@Name", freeStore.Name);
                        cmd.Parameters.AddWithValue("@OrderNumber", freeStore.OrderNumber);
                        // The store type is written through its FreeStoreTypeByte value into the
                        // FreeStoreType column.
                        cmd.Parameters.AddWithValue("@FreeStoreType", freeStore.FreeStoreTypeByte);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        cmd.CommandText = "insert [Catalogs].[FreeStores]([ID], [Code], [Name], [OrderNumber], [FreeStoreType]) " +
                                                                           "values(@ID, @Code, @Name, @OrderNumber, @FreeStoreType)";
                        cmd.Parameters.AddWithValue("@ID", freeStore.ID);
                        cmd.Parameters.AddWithValue("@Code", freeStore.Code);
                        cmd.Parameters.AddWithValue("@Name", freeStore.Name);
                        cmd.Parameters.AddWithValue("@OrderNumber", freeStore.OrderNumber);
                        cmd.Parameters.AddWithValue("@FreeStoreType", freeStore.FreeStoreTypeByte);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                Reload();
            }
        }
    }
}
