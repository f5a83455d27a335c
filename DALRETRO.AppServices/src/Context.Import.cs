using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Batch import of purchase invoices (SEZ receipts) from declaration files; the check after an
    /// import of ENS TRU identifiers.
    /// </summary>
    public static partial class Context
    {
        static Context()
        {
            // Imported country, currency and unit cells are looked up in the session's catalogs.
            CellDataType.Catalogs = () => SessionManager?.Catalogs;
        }

        /// <summary>
        /// Saves the purchase invoices of the declaration files as new documents; an invoice
        /// whose registration number is already in the database is not imported again.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> ImportPurchaseInvoiceFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            return ImportFiles(files, progress, file =>
            {
                var document = WithUnitOfWork(u => u.PurchaseInvoiceRepository().LoadXD3File(file));
                bool isHeld = false;
                if (PurchaseInvoiceExists(document.RegNum1, document.RegNum2, document.RegNum3, ref isHeld))
                    return Refused(document.RegNumStringValue);
                SavePurchaseInvoice(document);
                return Imported(document.RegNumStringValue, document.ID);
            });
        }

        /// <summary>
        /// The identifiers that share their name (compared trimmed, ignoring case) with another
        /// identifier of the list, ordered by name and identifier.
        /// </summary>
        public static List<ImportEnsTruIdentifierInfo> DoAfterImportEnsTru(ICollection<EnsTruIdentifier> identifiers)
        {
            return identifiers
                .Where(i => !string.IsNullOrWhiteSpace(i.Name))
                .GroupBy(i => i.Name.Trim(), StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Select(i => i.Identifier).Distinct().Count() > 1)
                .SelectMany(g => g)
                .OrderBy(i => i.Name.Trim(), StringComparer.OrdinalIgnoreCase)
                .ThenBy(i => i.Identifier)
                .Select(i => new ImportEnsTruIdentifierInfo { Identifier = i.Identifier, Name = i.Name })
                .ToList();
        }
    }
}
