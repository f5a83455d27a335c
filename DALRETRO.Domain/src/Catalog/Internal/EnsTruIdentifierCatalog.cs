/*
 * Keeps an in-memory cache of EnsTruIdentifier rows, indexed both by ID and by Identifier. The
 * cache is loaded through a UnitOfWork when the object is constructed and again after every
 * Delete, DeleteList and Save. Writes go straight to [Catalogs].[EnsTruIdentifiers] through SQL
 * commands on the session's connection. Reload then replaces both dictionaries and raises Reloaded
 * so listeners can refresh. Lookups and uniqueness checks answer from the cache, so they reflect
 * the database as of the last reload.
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
    /// <summary>
    /// Справочник кодов территориального использования ЕАЭС
    /// </summary>
    public class EnsTruIdentifierCatalog
    {
        /// <summary>
        /// The same session backs both the UnitOfWork reads and the raw SQL commands.
        /// </summary>
        private readonly SessionManager session;

        /// <summary>
        /// Reload replaces these dictionaries with new ones instead of changing them in place.
        /// </summary>
        private Dictionary<Guid, EnsTruIdentifier> dictID = new Dictionary<Guid, EnsTruIdentifier>();
        private Dictionary<string, EnsTruIdentifier> dictIdentifier = new Dictionary<string, EnsTruIdentifier>();

        /// <summary>
        /// After a Reload this property hands out a different instance, so a reference obtained
        /// earlier keeps the old contents.
        /// </summary>
        public Dictionary<string, EnsTruIdentifier> DictIdentifier 
        { 
            get
            {
                return dictIdentifier;
            }
        }

        public EnsTruIdentifierCatalog(SessionManager session)
        {
            this.session = session;
            // The data is loaded here, so a database error surfaces in the constructor.
            Reload();
        }

        public event EventHandler Reloaded;

        public void Reload()
        {
            using (UnitOfWork unitOfWork = new UnitOfWork(session, true))
            {
                var list = unitOfWork.Context.Set<EnsTruIdentifier>().OrderBy(a => a.Identifier).ToList();

                // ToDictionary throws ArgumentException when two rows share an Identifier or an
                // ID. In that case the old caches stay in place and Reloaded is not raised.
                dictIdentifier = list.ToDictionary(e => e.Identifier, e => e);
                dictID = list.ToDictionary(e => e.ID, e => e);
            }

            // The event is raised only after the unit of work has been disposed and both
            // dictionaries have been replaced.
            if (Reloaded != null)
                Reloaded(this, new EventArgs());
        }

        public ObservableCollection<EnsTruIdentifier> GetEnsTruIdentifiers()
        {
            // Every call builds a new collection, so adding to it or removing from it leaves the
            // cache unchanged.
            return new ObservableCollection<EnsTruIdentifier>(dictID.Values.ToList());
        }

        public EnsTruIdentifier CreateEnsTruIdentifier()
        {
            return new EnsTruIdentifier()
            {
                Identifier = "",
                Name = "",
                Comment = ""
            };
        }

        public bool IsUniqueIdentifier(string identifier)
        {
            // A null or blank identifier counts as not unique.
            if (identifier == null || identifier.Trim().Length == 0)
                return false;
            // For example, " A1 " is checked as "A1". The dictionary's default comparer is
            // case-sensitive, so "a1" and "A1" count as different.
            identifier = identifier.Trim();
            return !dictIdentifier.ContainsKey(identifier);
        }

        public EnsTruIdentifier GetEnsTruIdentifierByIdentifier(string identifier)
        {
            EnsTruIdentifier ensTruIdentifier;

            // This is an exact match with no trimming, and a null identifier makes TryGetValue
            // throw ArgumentNullException.
            if (dictIdentifier.TryGetValue(identifier, out ensTruIdentifier))
            {
                return ensTruIdentifier;
            }

            return null;
        }

        public void Delete(EnsTruIdentifier ensTruIdentifier)
        {
            if (ensTruIdentifier == null)
                throw new ArgumentException("ensTruIdentifier == null", nameof(ensTruIdentifier));

            using (var cmd = session.Connection.CreateCommand())
            {
                cmd.CommandText = "delete [Catalogs].[EnsTruIdentifiers] where [ID]=@ID";
                cmd.Parameters.AddWithValue("@ID", ensTruIdentifier.ID);
                cmd.ExecuteNonQuery();
            }

            // Deleting an ID that is not in the table affects no rows and raises no error, and the
            // cache is still refreshed.
            Reload();
        }

        public void DeleteList(List<Guid> list)
        {
            if (list == null)
                throw new ArgumentException("list == null", nameof(list));

            // Each Guid is quoted and joined with commas, so two ids produce 'g1','g2' inside IN
            // (...).
            var listString = "'" + string.Join("','", list.Select(a => a.ToString())) + "'";

            using (var cmd = session.Connection.CreateCommand())
            {
                cmd.CommandText = $"delete [Catalogs].[EnsTruIdentifiers] where [ID] in ({listString})";
                cmd.ExecuteNonQuery();
            }

            Reload();
        }

        public void Save(EnsTruIdentifier ensTruIdentifier)
        {
            if (ensTruIdentifier == null)
                throw new ArgumentException("ensTruIdentifier == null", nameof(ensTruIdentifier));

            // Reload runs in finally, so the cache is refreshed even when a command throws, and
            // the exception still propagates.
            try
            {
                bool exist;
                using (var cmd = session.Connection.CreateCommand())
                {
                    cmd.CommandText = "select count(id) from [Catalogs].[EnsTruIdentifiers] where ID=@ID";
                    cmd.Parameters.AddWithValue("@ID", ensTruIdentifier.ID);
                    // A count above zero means the row exists and is updated; otherwise a new row
                    // is inserted with the object's own ID.
                    exist = (int)cmd.ExecuteScalar() > 0;
                }

                if (exist)
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        // An update rewrites Identifier, Name and Comment together, and ID stays
                        // as the key.
                        cmd.CommandText = "update [Catalogs].[EnsTruIdentifiers] set [Identifier]=@Identifier, [Name]=@Name, [Comment]=@Comment where [ID]=@ID";
                        cmd.Parameters.AddWithValue("@ID", ensTruIdentifier.ID);
                        cmd.Parameters.AddWithValue("@Identifier", ensTruIdentifier.Identifier);
                        cmd.Parameters.AddWithValue("@Name", ensTruIdentifier.Name);
                        cmd.Parameters.AddWithValue("@Comment", ensTruIdentifier.Comment);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmd = session.Connection.CreateCommand())
                    {
                        cmd.CommandText = "insert [Catalogs].[EnsTruIdentifiers]([ID], [Identifier], [Name], [Comment]) " +
                                                                           "values(@ID, @Identifier, @Name, @Comment)";
                        cmd.Parameters.AddWithValue("@ID", ensTruIdentifier.ID);
                        cmd.Parameters.AddWithValue("@Identifier", ensTruIdentifier.Identifier);
                        cmd.Parameters.AddWithValue("@Name", ensTruIdentifier.Name);
                        cmd.Parameters.AddWithValue("@Comment", ensTruIdentifier.Comment);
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
