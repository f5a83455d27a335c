/*
 * Caches rate entries from the database as a list sorted by TnvedCode, plus two lookups by ID and
 * by code, and Reload rebuilds all three together. The constructor loads them once. Save writes
 * one entry with a plain insert or update and then reloads, while Delete removes the row without
 * reloading. Code uniqueness is checked against the database and ignores case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class NDSRateCatalog
    {
        private readonly SessionManager session;
        private List<NDSRate> list;
        private Dictionary<Guid, NDSRate> dictID = new Dictionary<Guid, NDSRate>();
        private readonly Dictionary<string, NDSRate> dictCode = new Dictionary<string, NDSRate>();

        public NDSRateCatalog(SessionManager session)
        {
            this.session = session;
            Reload();
        }

        public void Reload()
        {
            using (var uow = new UnitOfWork(this.session, true))
            {
                // This sort sets both the order that GetTnvedRates returns and which entry wins in
                // dictCode when codes repeat.
                list = uow.Context.Set<NDSRate>().OrderBy(a => a.TnvedCode).ToList();
                dictID = list.ToDictionary(e => e.ID, e => e);
                dictCode.Clear();
                foreach (var item in list)
                {
                    // Only the first entry per code in TnvedCode order is kept. Keys are the
                    // exact, case-sensitive strings as stored.
                    if (!dictCode.ContainsKey(item.TnvedCode))
                    {
                        dictCode.Add(item.TnvedCode, item);
                    }
                }
            }
        }

        public ObservableCollection<NDSRate> GetTnvedRates()
        {
            // Returns a new collection over the cached entries; adding or removing items in it
            // does not change the catalog.
            return new ObservableCollection<NDSRate>(list);
        }

        public NDSRate CreateNDSRate()
        {
            // Returns a new entry with a blank code and a fixed default rate and validity period.
            // It is not stored until Save persists it.
            return new NDSRate
            {
                TnvedCode = "",
                Rate = 8,
                StartDate = new DateTime(2020, 3, 27),
                EndDate = new DateTime(2020, 9, 30)
            };
        }

        public bool IsUniqueCode(string code)
        {
            if (code == null || code.Trim().Length == 0)
            {
                return false;
            }

            code = code.Trim();

            using (var uow = new UnitOfWork(this.session, true))
            {
                // Ignores case and trims the input, so " ab12 " clashes with a stored "AB12". Null
                // or blank input returns false.
                return !uow.Context.Set<NDSRate>().Any(a => string.Compare(a.TnvedCode, code, true) == 0);
            }
        }

        public NDSRate GetNDSRateByID(Guid id)
        {
            if (dictID.TryGetValue(id, out NDSRate item))
            {
                return item;
            }

            return null;
        }

        public NDSRate GetNDSRateByCode(string code)
        {
            if (code == null || code.Trim().Length == 0)
            {
                return null;
            }

            // Trims the input but keeps its case, so unlike IsUniqueCode this lookup matches only
            // the exact stored spelling.
            code = code.Trim();

            if (dictCode.TryGetValue(code, out NDSRate item))
            {
                return item;
            }

            return null;
        }

        public void Delete(NDSRate ndsRate)
        {
            // Runs outside any transaction. The cached list and lookups keep the entry until
            // Reload is called.
            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.CommandText = "delete [dbo].[NDSRates] where [ID]=@ID";
                cmd.Parameters.AddWithValue("@ID", ndsRate.ID);
                cmd.ExecuteNonQuery();
            }
        }

        public void Save(NDSRate ndsRate)
        {
            try
            {
                bool exists;
                using (var cmd = this.session.Connection.CreateCommand())
                {
                    cmd.CommandText = "select count(id) from [dbo].[NDSRates] where ID=@ID";
                    cmd.Parameters.AddWithValue("@ID", ndsRate.ID);
                    // A count above zero means the ID is already stored and selects the update
                    // branch; otherwise a new row is inserted with the same values.
                    exists = (int)cmd.ExecuteScalar() > 0;
                }

                if (exists)
                {
                    using (var cmd = this.session.Connection.CreateCommand())
                    {
                        cmd.CommandText = "update [dbo].[NDSRates] set [TnvedCode]=@TnvedCode, [Rate]=@Rate, [StartDate]=@StartDate, [EndDate]=@EndDate where [ID]=@ID";
                        cmd.Parameters.AddWithValue("@ID", ndsRate.ID);
                        cmd.Parameters.AddWithValue("@TnvedCode", ndsRate.TnvedCode);
                        cmd.Parameters.AddWithValue("@Rate", ndsRate.Rate);
                        cmd.Parameters.AddWithValue("@StartDate", ndsRate.StartDate);
                        cmd.Parameters.AddWithValue("@EndDate", ndsRate.EndDate);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmd = this.session.Connection.CreateCommand())
                    {
                        cmd.CommandText = "insert [dbo].[NDSRates]([ID], [TnvedCode], [Rate], [StartDate], [EndDate]) values(@ID, @TnvedCode, @Rate, @StartDate, @EndDate)";
                        cmd.Parameters.AddWithValue("@ID", ndsRate.ID);
                        cmd.Parameters.AddWithValue("@TnvedCode", ndsRate.TnvedCode);
                        cmd.Parameters.AddWithValue("@Rate", ndsRate.Rate);
                        cmd.Parameters.AddWithValue("@StartDate", ndsRate.StartDate);
                        cmd.Parameters.AddWithValue("@EndDate", ndsRate.EndDate);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                // Reloads whether the write succeeded or threw, so the caches match the database
                // either way. Any exception still propagates.
                Reload();
            }
        }
    }
}
