/*
 * Stores warehouse documents and their products in the database, and reports values too long for
 * their columns. Saving and loading go through a new VskladDbContext, which opens its own
 * connection, while deletes, registry-number lookups and status updates run as plain SqlCommand
 * objects on the session's shared connection. SaveSbuh in VskladContext relies on
 * DeleteDocumentsByRegNum and SaveDocument being called in that order. When SQL Server rejects a
 * value as too long, IsTruncationError recognises the error in the exception chain.
 * AppendTruncationErrors then reads the column lengths from INFORMATION_SCHEMA and, through
 * reflection, names each document or product property that exceeds them.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Warehouse documents in the database (tables Invoice.Documents and Invoice.Products).
    /// </summary>
    public static class VskladDataContext
    {
        /// <summary>
        /// SQL Server errors for a value longer than its column.
        /// </summary>
        private static readonly int[] TruncationErrorNumbers = { 8152, 2628 };

        /// <summary>
        /// Passes a null BIN, so a BIN already on the document is kept, and passes no import
        /// result, so no field errors are collected.
        /// </summary>
        public static void SaveDocument(Document document)
        {
            SaveDocument(document, null);
        }

        /// <summary>
        /// Writes a new document with its products; the BIN of the licence owner is stored with
        /// it when given.
        /// </summary>
        public static void SaveDocument(Document document, string bin, FileImportResult importResult = null)
        {
            // New IDs are only given where none is set, and each product is tied to its document's
            // ID before the insert so the rows written together refer to each other.
            if (document.ID == Guid.Empty)
            {
                document.ID = Guid.NewGuid();
            }
            foreach (Product product in document.Products)
            {
                if (product.ID == Guid.Empty)
                {
                    product.ID = Guid.NewGuid();
                }
                product.DocumentID = document.ID;
            }

            // A null BIN leaves the document's own BIN in place instead of clearing it.
            if (bin != null)
            {
                document.BIN = bin;
            }

            using (var dbContext = new VskladDbContext())
            {
                // The whole graph is added as new rows, so a document whose ID already exists in
                // the table fails on insert; callers replacing a document delete it first.
                dbContext.Set<Document>().Add(document);
                try
                {
                    dbContext.SaveChanges();
                }
                catch (Exception exception)
                {
                    // The length report needs an import result to write into; without one, the
                    // exception is just rethrown.
                    if (importResult != null && IsTruncationError(exception))
                    {
                        AppendTruncationErrors(document, importResult);
                    }
                    throw;
                }
            }

            // IsChanged is cleared only after SaveChanges succeeds; a failed save leaves the flag
            // as it was.
            document.IsChanged = false;
        }

        public static Document LoadDocument(Guid id)
        {
            using (var dbContext = new VskladDbContext())
            {
                // Products are loaded eagerly in the same query, because VskladDbContext switches
                // lazy loading and proxies off.
                Document document = dbContext.Set<Document>()
                    .Include(d => d.Products)
                    .FirstOrDefault(d => d.ID == id);
                if (document != null)
                {
                    // Each product gets a reference to the loaded document so the caller can
                    // navigate from a product to its document. A missing ID returns null.
                    foreach (Product product in document.Products)
                    {
                        product.Document = document;
                    }
                    document.IsChanged = false;
                }
                return document;
            }
        }

        public static void DeleteDocumentByID(Guid id)
        {
            // Both statements run in one batch on the session connection; products are deleted
            // first so no product row is left pointing at a removed document.
            Execute(@"DELETE Invoice.Products WHERE DocumentID = @id;
                      DELETE Invoice.Documents WHERE ID = @id", new SqlParameter("@id", id));
        }

        /// <summary>
        /// Deletes the documents of the licence owner with this registry and correction number.
        /// </summary>
        public static void DeleteDocumentsByRegNum(string bin, string gtdRegistryNumber1, DateTime? gtdRegistryNumber2,
            string gtdRegistryNumber3, string correctionNumber)
        {
            // Every match is deleted, each by its own delete batch; no match deletes nothing.
            foreach (Guid id in GetIdsByGtdRegistryNumber(bin, gtdRegistryNumber1, gtdRegistryNumber2, gtdRegistryNumber3, correctionNumber))
            {
                DeleteDocumentByID(id);
            }
        }

        public static Guid GetIdByGtdRegistryNumber(string bin, string gtdRegistryNumber1, DateTime? gtdRegistryNumber2,
            string gtdRegistryNumber3, string correctionNumber)
        {
            // With no match this returns Guid.Empty, the default of Guid.
            return GetIdsByGtdRegistryNumber(bin, gtdRegistryNumber1, gtdRegistryNumber2, gtdRegistryNumber3, correctionNumber)
                .FirstOrDefault();
        }

        public static bool GtdRegistryNumberExists(string bin, string gtdRegistryNumber1, DateTime? gtdRegistryNumber2,
            string gtdRegistryNumber3, string correctionNumber)
        {
            return GetIdsByGtdRegistryNumber(bin, gtdRegistryNumber1, gtdRegistryNumber2, gtdRegistryNumber3, correctionNumber).Any();
        }

        /// <summary>
        /// Cloud calculation switched on: processed documents become processed for the cloud.
        /// </summary>
        public static void UpdateDocumentStatusToProcessedCloud()
        {
            // Every document in the Processed status is moved to ProcessedCloud; the reverse
            // method below undoes this.
            Execute("UPDATE Invoice.Documents SET DocumentStatus = @to WHERE DocumentStatus = @from",
                new SqlParameter("@to", (int)CostCalcDocumentStatus.ProcessedCloud),
                new SqlParameter("@from", (int)CostCalcDocumentStatus.Processed));
        }

        /// <summary>
        /// Cloud calculation switched off: documents processed for the cloud become processed.
        /// </summary>
        public static void UpdateDocumentStatusToProcessed()
        {
            Execute("UPDATE Invoice.Documents SET DocumentStatus = @to WHERE DocumentStatus = @from",
                new SqlParameter("@to", (int)CostCalcDocumentStatus.Processed),
                new SqlParameter("@from", (int)CostCalcDocumentStatus.ProcessedCloud));
        }

        private static List<Guid> GetIdsByGtdRegistryNumber(string bin, string gtdRegistryNumber1, DateTime? gtdRegistryNumber2,
            string gtdRegistryNumber3, string correctionNumber)
        {
            var result = new List<Guid>();
            using (SqlCommand command = Context.SessionManager.Connection.CreateCommand())
            {
                // BIN and correction number are compared through ISNULL, so null and an empty
                // string match each other. The three registry parts use plain equality, so a null
                // part matches no row under SQL's usual null comparison.
                command.CommandText = @"SELECT ID FROM Invoice.Documents
                    WHERE ISNULL(BIN, '') = ISNULL(@bin, '')
                      AND GtdRegistryNumber1 = @n1 AND GtdRegistryNumber2 = @n2 AND GtdRegistryNumber3 = @n3
                      AND ISNULL(CorrectionNumber, '') = ISNULL(@correction, '')";
                // A null argument is sent as DBNull.Value because AddWithValue with a plain null
                // would leave the parameter without a value.
                command.Parameters.AddWithValue("@bin", (object)bin ?? DBNull.Value);
                command.Parameters.AddWithValue("@n1", (object)gtdRegistryNumber1 ?? DBNull.Value);
                command.Parameters.AddWithValue("@n2", (object)gtdRegistryNumber2 ?? DBNull.Value);
                command.Parameters.AddWithValue("@n3", (object)gtdRegistryNumber3 ?? DBNull.Value);
                command.Parameters.AddWithValue("@correction", (object)correctionNumber ?? DBNull.Value);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetGuid(0));
                    }
                }
            }
            return result;
        }

        private static void Execute(string sql, params SqlParameter[] parameters)
        {
            // Uses the session's shared connection as it is; this method neither opens nor closes
            // it.
            using (SqlCommand command = Context.SessionManager.Connection.CreateCommand())
            {
                command.CommandText = sql;
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// True when the exception, or one inside it, says a value was longer than its column.
        /// </summary>
        public static bool IsTruncationError(Exception exception)
        {
            // The inner exceptions are walked because the SqlException is usually wrapped inside
            // the exception that SaveChanges throws.
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                var sqlException = e as SqlException;
                if (sqlException != null && TruncationErrorNumbers.Contains(sqlException.Number))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the column lengths of the two tables and names every value of the document that
        /// is longer than its column.
        /// </summary>
        public static void AppendTruncationErrors(Document document, FileImportResult importResult)
        {
            // The column lengths are read only when the report is needed. Documents and products
            // are checked against the lengths of their own table.
            AppendLengthViolations(document, GetColumnLengths("Documents"), GetColumnLengths("Products"), importResult);
        }

        private static Dictionary<string, int> GetColumnLengths(string table)
        {
            var result = new Dictionary<string, int>();
            using (SqlCommand command = Context.SessionManager.Connection.CreateCommand())
            {
                // Only columns with a positive maximum length are read; columns declared as max
                // report -1 and are left out, so their values are never reported.
                command.CommandText = @"SELECT COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS
                    WHERE TABLE_SCHEMA = 'Invoice' AND TABLE_NAME = @table AND CHARACTER_MAXIMUM_LENGTH > 0";
                command.Parameters.AddWithValue("@table", table);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Keys are the column names exactly as the database reports them;
                        // AppendLengthViolations looks up properties by these names.
                        result[reader.GetString(0)] = reader.GetInt32(1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds an error for every string value of the document or its products longer than the
        /// length given for its property.
        /// </summary>
        public static void AppendLengthViolations(Document document, Dictionary<string, int> documentLengths,
            Dictionary<string, int> productLengths, FileImportResult importResult)
        {
            AppendLengthViolations(document, documentLengths, "документ", importResult);
            foreach (Product product in document.Products)
            {
                // Each product is labelled with its goods item number, so an error on product 5
                // reads "товар №5".
                AppendLengthViolations(product, productLengths, "товар №" + product.DTProductNumber, importResult);
            }
        }

        private static void AppendLengthViolations(object entity, Dictionary<string, int> lengths, string owner, FileImportResult importResult)
        {
            foreach (KeyValuePair<string, int> length in lengths)
            {
                // The property lookup is case-sensitive. A column with no public readable string
                // property of the same name is skipped, so only string values are checked.
                PropertyInfo property = entity.GetType().GetProperty(length.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || property.PropertyType != typeof(string) || !property.CanRead)
                {
                    continue;
                }
                string value = (string)property.GetValue(entity);
                // A null value is never reported. A column of length 10 holding a 12-character
                // value adds one FieldTooLong error that gives the value, its length 12 and the
                // maximum 10.
                if (value != null && value.Length > length.Value)
                {
                    importResult.Errors.Add(new FileImportError(FileImportErrorType.FieldTooLong,
                        "Значение поля \"" + length.Key + "\" слишком длинное (" + owner + ")",
                        "Значение \"" + value + "\" длиной " + value.Length + ", максимум " + length.Value));
                }
            }
        }
    }
}
