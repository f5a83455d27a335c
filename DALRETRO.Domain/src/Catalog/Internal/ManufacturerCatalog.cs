/*
 * Keeps an in-memory cache of manufacturers that can be looked up by ID or by upper-cased name or
 * synonym, and writes changes with SQL commands on the session's connection. Reload reads every
 * manufacturer with its name and synonym names and rebuilds both lookups. The constructor calls
 * Reload, and delete and save call it again after their transaction commits. Saving inserts or
 * updates the manufacturer and its name, then replaces all of its synonyms by deleting the old
 * synonym and name rows and inserting the current ones. The uniqueness check queries the database
 * rather than the cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Catalog.Internal
{
    public class ManufacturerCatalog
    {
        private readonly SessionManager session;
        /// <summary>
        /// Maps upper-cased primary names and synonym names to their manufacturer. Only Reload
        /// fills it.
        /// </summary>
        private readonly Dictionary<string, Manufacturer> dict = new Dictionary<string, Manufacturer>();
        private Dictionary<Guid, Manufacturer> dictIDs = new Dictionary<Guid, Manufacturer>();

        public ManufacturerCatalog(SessionManager session)
        {
            this.session = session;

            Reload();
        }

        public void Reload()
        {
            using (var uow = new UnitOfWork(this.session, true))
            {
                // The Include calls load the name and every synonym's name together with the
                // manufacturers, so the loops below and later callers can read them after the unit
                // of work is disposed.
                dictIDs = ((from e in uow.Context.Set<Manufacturer>() select e).Include(e => e.ManufacturerName).Include("Synonyms.ManufacturerName")).ToDictionary(e => e.ID, e => e);
            }

            // When two entries upper-case to the same text, the one reached first keeps the key.
            // For example, if one manufacturer's name and another's synonym are equal apart from
            // case, that text resolves to whichever manufacturer the enumeration reaches first.
            dict.Clear();
            foreach (var item in dictIDs.Values)
            {
                if (!dict.ContainsKey(item.ManufacturerName.Name.ToUpper()))
                {
                    dict.Add(item.ManufacturerName.Name.ToUpper(), item);
                }

                foreach (var syn in item.Synonyms)
                {
                    if (!dict.ContainsKey(syn.ManufacturerName.Name.ToUpper()))
                    {
                        dict.Add(syn.ManufacturerName.Name.ToUpper(), item);
                    }
                }
            }
        }

        public ObservableCollection<Manufacturer> GetManufacturers()
        {
            var list = dictIDs.Values.ToList();
            // Refreshes each manufacturer's synonym text before handing the list out. The
            // collection is new, but it holds the cached objects themselves.
            list.ForEach(i => i.RecalcSynonymsString());
            return new ObservableCollection<Manufacturer>(list);
        }

        public Manufacturer CreateManufacturer()
        {
            var item = new Manufacturer { ManufacturerName = new ManufacturerName() };
            // NameID must equal the name's ID, because SaveManufacturer inserts the name row using
            // ManufacturerName.ID and the manufacturer row using NameID.
            item.NameID = item.ManufacturerName.ID;
            return item;
        }

        public ManufacturerSynonym CreateSynonym(Manufacturer manufacturer)
        {
            var item = new ManufacturerSynonym { Manufacturer = manufacturer, ManufacturerID = manufacturer.ID, ManufacturerName = new ManufacturerName() };
            // A synonym gets the same pairing: its NameID points at the name row that
            // InsertManufacturerName will create.
            item.NameID = item.ManufacturerName.ID;
            return item;
        }

        public bool AllowDelete(Manufacturer manufacturer)
        {
            using (var uow = new UnitOfWork(this.session, true))
            {
                // Returns true only when no ProductCatalog row carries this manufacturer's ID.
                return !uow.GenericRepository<ProductCatalog>().GetAll().Any(p => p.ManufacturerID == manufacturer.ID);
            }
        }

        private void DeleteManufacturer(Manufacturer manufacturer, SqlTransaction transaction)
        {
            // Synonyms and their name rows go first, then the manufacturer row, and last the name
            // row that the manufacturer referred to through NameID.
            DeleteManufacturerSynonyms(manufacturer, transaction);

            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "delete [Catalogs].[Manufacturers] where [ID]=@ID";
                cmd.Parameters.AddWithValue("@ID", manufacturer.ID);
                cmd.ExecuteNonQuery();
            }

            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "delete [Catalogs].[ManufacturerNames] where [ID]=@ID";
                cmd.Parameters.AddWithValue("@ID", manufacturer.ManufacturerName.ID);
                cmd.ExecuteNonQuery();
            }
        }

        public void DeleteManufacturer(Manufacturer manufacturer)
        {
            // All statements of the delete run in one transaction, so a failure leaves none of the
            // rows removed. The cache is reloaded only after a commit.
            var transaction = this.session.Connection.BeginTransaction();
            try
            {
                DeleteManufacturer(manufacturer, transaction);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                throw ex;
            }

            Reload();
        }

        public void SaveManufacturer(Manufacturer manufacturer)
        {
            var transaction = this.session.Connection.BeginTransaction();
            try
            {
                // A row count by ID decides between updating and inserting. COUNT returns an int,
                // which is why the scalar is cast.
                bool exists = false;
                using (var cmd = this.session.Connection.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = "select count(id) from [Catalogs].[Manufacturers] where ID=@ID";
                    cmd.Parameters.AddWithValue("@ID", manufacturer.ID);
                    exists = (int)cmd.ExecuteScalar() > 0;
                }

                // For an existing manufacturer, only the text of its current name row changes; the
                // stored NameID stays as it is.
                if (exists)
                {
                    using (var cmd = this.session.Connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = "update [Catalogs].[ManufacturerNames] set [Name]=@Name where [ID]=@ID";
                        cmd.Parameters.AddWithValue("@ID", manufacturer.ManufacturerName.ID);
                        cmd.Parameters.AddWithValue("@Name", manufacturer.ManufacturerName.Name);
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    // The name row is inserted before the manufacturer row, which refers to it by
                    // NameID.
                    InsertManufacturerName(manufacturer.ManufacturerName, transaction);
                    using (var cmd = this.session.Connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = "insert [Catalogs].[Manufacturers]([ID],[NameID]) values(@ID, @NameID)";
                        cmd.Parameters.AddWithValue("@ID", manufacturer.ID);
                        cmd.Parameters.AddWithValue("@NameID", manufacturer.NameID);
                        cmd.ExecuteNonQuery();
                    }
                }

                // Synonyms are replaced as a whole. Every stored synonym and its name row are
                // deleted, then each item in manufacturer.Synonyms is inserted again with its own
                // name row, so the in-memory list becomes the complete set. An empty list leaves
                // the manufacturer with no synonyms.
                DeleteManufacturerSynonyms(manufacturer, transaction);

                foreach (var item in manufacturer.Synonyms)
                {
                    InsertManufacturerName(item.ManufacturerName, transaction);

                    using (var cmd = this.session.Connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = "insert [Catalogs].[ManufacturerSynonyms]([ID],[ManufacturerID],[NameID]) values(@ID, @ManufacturerID, @NameID)";
                        cmd.Parameters.AddWithValue("@ID", item.ID);
                        cmd.Parameters.AddWithValue("@ManufacturerID", item.ManufacturerID);
                        cmd.Parameters.AddWithValue("@NameID", item.NameID);
                        cmd.ExecuteNonQuery();
                    }
                }

                // One commit covers the name, manufacturer and synonym changes together. On any
                // error, all of them are rolled back and the exception is thrown again.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                throw ex;
            }

            // This runs only after a commit, so the name and synonym lookups reflect the saved
            // state.
            Reload();
        }

        private void DeleteManufacturerSynonyms(Manufacturer manufacturer, SqlTransaction transaction)
        {
            // The name IDs are collected before the synonym rows are deleted, because afterwards
            // nothing links those names to this manufacturer.
            var tobeDeleted = new List<Guid>();

            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "select [NameID] from [Catalogs].[ManufacturerSynonyms] where [ManufacturerID]=@ManufacturerID";
                cmd.Parameters.AddWithValue("@ManufacturerID", manufacturer.ID);

                // The reader is closed at the end of this block, before the following commands run
                // on the same connection.
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tobeDeleted.Add((Guid)reader["NameID"]);
                    }
                }
            }

            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "delete [Catalogs].[ManufacturerSynonyms] where [ManufacturerID]=@ManufacturerID";
                cmd.Parameters.AddWithValue("@ManufacturerID", manufacturer.ID);
                cmd.ExecuteNonQuery();
            }

            // The name rows are removed after the synonym rows that pointed at them.
            foreach (var item in tobeDeleted)
            {
                using (var cmd = this.session.Connection.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = "delete [Catalogs].[ManufacturerNames] where [ID]=@ID";
                    cmd.Parameters.AddWithValue("@ID", item);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private void InsertManufacturerName(ManufacturerName manufacturerName, SqlTransaction transaction)
        {
            using (var cmd = this.session.Connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "insert [Catalogs].[ManufacturerNames]([ID],[Name]) values(@ID, @Name)";
                cmd.Parameters.AddWithValue("@ID", manufacturerName.ID);
                cmd.Parameters.AddWithValue("@Name", manufacturerName.Name);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Checks the database, not the cache, against every ManufacturerNames row, which covers
        /// both primary names and synonym names. Null or blank text is reported as not unique.
        /// </summary>
        public bool IsUniqueName(string name)
        {
            if (name == null || name.Trim().Length == 0)
            {
                return false;
            }

            name = name.Trim();

            using (var uow = new UnitOfWork(this.session, true))
            {
                // The comparison ignores case, and the input has already been trimmed; for
                // example, " foo " is tested as "foo" and clashes with a stored "FOO".
                return !uow.Context.Set<ManufacturerName>().Any(a => string.Compare(a.Name, name, true) == 0);
            }
        }

        public Manufacturer GetManufacturerByName(string name)
        {
            if (name == null || name.Trim().Length == 0)
            {
                return null;
            }

            // Cache keys are upper-case, so the input is trimmed and upper-cased before the
            // lookup. A synonym finds its manufacturer in the same way the primary name does.
            // Blank or unknown text returns null.
            name = name.Trim().ToUpper();
            if (dict.ContainsKey(name))
            {
                return dict[name];
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public Manufacturer GetManufacturerByID(Guid id)
        {
            if (dictIDs.ContainsKey(id))
            {
                return dictIDs[id];
            }

            return null;
        }
    }
}
