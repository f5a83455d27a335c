/*
 * Merges the fields of declarations read from files into documents already stored, and returns one
 * result row per receipt or file with its outcome. For customs-warehouse receipts the caller
 * passes receipts already read. Each is paired with its stored receipt, merged, and saved; a
 * posted receipt is taken out of the registry and posted again around the save. The remains are
 * then recalculated once, starting from the earliest merged date. For FS receipts and expenses,
 * MergeDtFiles runs the shared per-file loop with progress and cancel, and a callback finds the
 * matching stored documents, merges and saves them. RefreshProgress relays the recalculation
 * percent to that same progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DALRETRO.Domain.Models.Documents;
using Sector.Registry.Extensions;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices
{
    public static partial class Context
    {
        /// <summary>
        /// Merges the chosen fields of the declarations read from files into the receipts of the
        /// same registration number, then recalculates the remains from the earliest receipt date.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> MergeCSReceiptsWithDt(List<ImportCSReceiptInfo> receipts, List<MergeParameterType> parameters, bool skipNonEmptyValues, IProgressImportPurchaseInvoice progress)
        {
            var result = new List<ImportPurchaseInvoiceInfo>();
            // Earliest event date among receipts that were merged and saved; it stays null when
            // none was, and then no recalculation runs.
            DateTime? minDate = null;
            int index = 0;

            foreach (var info in receipts)
            {
                if (progress != null)
                {
                    if (progress.IsCancel) break;
                    progress.RefreshStep("Объединение " + info.RegNum + "...");
                    // The percent counts only the receipts finished before this one; for example,
                    // the fourth of 8 receipts (index 3) shows 3 * 100 / 8 = 37 with integer
                    // division.
                    progress.Refresh(index * 100 / Math.Max(1, receipts.Count));
                }
                index++;

                var item = new ImportPurchaseInvoiceInfo { FileName = info.FileName, RegNum = info.RegNum };
                // The row is added before the try, so a receipt that is not found, is refused or
                // throws still reports its own message.
                result.Add(item);
                try
                {
                    var source = info.Receipt;
                    // Null means the database has no receipt to merge this declaration into; the
                    // continue then skips the save and the minDate update.
                    var target = FindCSReceipt(source);
                    if (target == null)
                    {
                        item.Message = "Приход с номером " + info.RegNum + " не найден";
                        continue;
                    }

                    // A declaration that cannot be paired is refused before anything changes.
                    string refusal = MergeCSReceiptWithDt(target, source, parameters, skipNonEmptyValues);
                    if (refusal != null)
                    {
                        item.Message = refusal;
                        continue;
                    }
                    // A posted receipt carries its values into the registry parties, so it is
                    // taken out of the registry and posted again; the remains are recalculated
                    // once at the end.
                    bool isHeld = target.IsHeld == true;
                    // The flag is taken once before unposting, and `== true` treats a null IsHeld
                    // as not posted, so unpost and repost always happen together or not at all.
                    if (isHeld) CSRegistry.CSRegistryContext.UnPoolStackCSReceipt(target, true);
                    SaveCSReceipt(target);
                    if (isHeld) CSRegistry.CSRegistryContext.PoolStackCSReceiptV2(target, true);

                    item.DocumentID = target.ID;
                    item.IsOK = true;
                    item.Message = "Объединено";
                    // Only successful merges move the start of the recalculation; for example,
                    // receipts dated 15 March and 2 February leave minDate at 2 February.
                    if (minDate == null || target.DocHeader.EventDate < minDate) minDate = target.DocHeader.EventDate;
                }
                catch (Exception ex)
                {
                    item.Message = ex.Message;
                }
            }

            if (minDate != null)
            {
                progress?.RefreshStep("Пересчет остатков...");
                // A single recalculation from minDate, passed through EndMonth, covers every
                // merged receipt. The recalculation's own percent drives the bar through
                // RefreshProgress, or nothing is reported when there is no progress.
                CSRegistry.CSRegistryContext.RecalcAllRemains(minDate.Value.EndMonth(), progress == null ? null : new RefreshProgress(progress));
            }
            else
            {
                // Without a recalculation, nothing else would move the bar to its end.
                progress?.Refresh(100);
            }

            return result;
        }

        /// <summary>
        /// Merges the FS receipts read from declaration files into the receipts of the same
        /// registration number and into the balance receipts whose rows name that declaration.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> MergeFSReceiptsWithDt(string[] files, bool skipNonEmptyValues, IProgressImportPurchaseInvoice progress)
        {
            // The settings are read once, so every file in the batch is loaded with the same
            // options.
            var options = CreateFSReceiptXD3LoadOptions();
            return MergeDtFiles(files, progress, "Приход", (file, item) =>
            {
                var source = LoadFSReceiptFromXD3(file, options);
                // The number is set before searching, so that MergeDtFiles can name it in the
                // not-found message.
                item.RegNum = source.RegNumStringValue;

                int merged = 0;
                foreach (var target in FindFSReceiptsForMerge(source))
                {
                    // Every matching document is counted, even when the merge reports no change
                    // and no save happens, so a file whose targets already hold its values still
                    // counts as merged.
                    merged++;
                    if (MergeFSReceiptWithDt(target, source, skipNonEmptyValues))
                        SaveFSReceipt(target);
                    // With several targets, the row keeps the ID of the last one.
                    item.DocumentID = target.ID;
                }
                return merged;
            });
        }

        /// <summary>
        /// Merges the FS expenses read from declaration files into the expenses of the same
        /// registration number, and carries their payments to the balance receipt rows they wrote
        /// off.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> MergeFSExpensesWithDt(string[] files, bool skipNonEmptyValues, IProgressImportPurchaseInvoice progress)
        {
            var options = CreateFSExpenseXD3LoadOptions();
            return MergeDtFiles(files, progress, "Расход", (file, item) =>
            {
                var source = LoadFSExpenseFromXD3(file, options);
                item.RegNum = source.RegNumStringValue;

                int merged = 0;
                foreach (var target in FindFSExpensesForMerge(source))
                {
                    merged++;
                    if (MergeFSExpenseWithDt(target, source, skipNonEmptyValues))
                        SaveFSExpense(target, false, false);
                    item.DocumentID = target.ID;
                }

                // Balance receipts that wrote off goods under this declaration on the expense's
                // date are counted alongside the expenses. So a file can count as merged even when
                // no expense carries its number.
                foreach (var receipt in FindBalanceReceiptsWrittenOff(source))
                {
                    merged++;
                    if (MergeFSReceiptExpenseWithDt(receipt, source, skipNonEmptyValues))
                        SaveFSReceipt(receipt);
                }
                return merged;
            });
        }

        /// <summary>
        /// Merges each declaration file in turn, with progress and cancel; the merge returns how
        /// many documents took the declaration, and a file that none took is reported as not found.
        /// </summary>
        private static List<ImportPurchaseInvoiceInfo> MergeDtFiles(string[] files, IProgressImportPurchaseInvoice progress, string documentKind, Func<string, ImportPurchaseInvoiceInfo, int> merge)
        {
            var result = new List<ImportPurchaseInvoiceInfo>();

            for (int i = 0; i < files.Length; i++)
            {
                if (progress != null)
                {
                    if (progress.IsCancel) break;
                    progress.RefreshStep("Объединение " + Path.GetFileName(files[i]) + "...");
                    progress.Refresh(i * 100 / files.Length);
                }

                var item = new ImportPurchaseInvoiceInfo { FileName = files[i] };
                result.Add(item);
                try
                {
                    // The callback fills RegNum and DocumentID on the item itself and returns how
                    // many documents took the declaration.
                    int merged = merge(files[i], item);
                    item.IsOK = merged > 0;
                    // A count of 0 gives, for example, documentKind "Приход" followed by the
                    // number and "не найден". If loading throws, the catch keeps the exception
                    // text instead.
                    item.Message = merged > 0 ? "Объединено документов: " + merged : documentKind + " с номером " + item.RegNum + " не найден";
                }
                catch (Exception ex)
                {
                    item.Message = ex.Message;
                }
            }

            progress?.Refresh(100);
            return result;
        }

        private static List<FSReceipt> FindFSReceiptsForMerge(FSReceipt source)
        {
            string regNum1 = source.RegNum1;
            string regNum3 = source.RegNum3;
            // Only the day is kept, and a stored receipt matches by number only when its EventDate
            // equals that day exactly.
            DateTime date = source.DocHeader.EventDate.Date;
            string numDT = source.RegNumStringValue;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.FSReceiptRepository();
                // A receipt matches by its own registration parts, or, as a ReceiptType 0 receipt,
                // by a product row whose FSNumDT equals the full number string. Each match is
                // loaded again by ID in merge form, and ToList runs both steps before the unit of
                // work is disposed.
                return repository.GetDocuments(d => !d.DocHeader.IsDeleted
                        && ((d.RegNum1 == regNum1 && d.RegNum3 == regNum3 && d.DocHeader.EventDate == date)
                            || (d.ReceiptType == 0 && d.DocHeader.Products.Any(p => p.FSNumDT == numDT))))
                    .Select(d => repository.GetDocumentByIdForXD3Merge(d.ID))
                    .ToList();
            }
        }

        private static List<FSExpense> FindFSExpensesForMerge(FSExpense source)
        {
            string regNum1 = source.RegNum1;
            string regNum3 = source.RegNum3;
            DateTime date = source.DocHeader.EventDate.Date;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.FSExpenseRepository();
                return repository.GetDocuments(d => !d.DocHeader.IsDeleted && d.RegNum1 == regNum1 && d.RegNum3 == regNum3 && d.DocHeader.EventDate == date)
                    .Select(d => repository.GetDocumentByIdForXD3Merge(d.ID))
                    .ToList();
            }
        }

        private static List<FSReceipt> FindBalanceReceiptsWrittenOff(FSExpense source)
        {
            // Blank row numbers are dropped so that rows without a declaration number do not
            // match, and Distinct keeps the list short for the Contains in the query.
            var numDTs = source.Items.Select(p => p.FSNumDT).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
            DateTime begin = source.DocHeader.EventDate.Date;
            // The half-open window catches any write-off time on the expense's day; for example,
            // an expense dated 10 May at 14:30 searches from 10 May 00:00 up to, but not
            // including, 11 May 00:00.
            DateTime end = begin.AddDays(1);
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.FSReceiptRepository();
                return repository.GetDocuments(d => !d.DocHeader.IsDeleted && d.ReceiptType == 0
                        && d.DocHeader.Products.Any(p => numDTs.Contains(p.FSNumDT) && p.FSDateWriteOff >= begin && p.FSDateWriteOff < end))
                    .Select(d => repository.GetDocumentByIdForXD3Merge(d.ID))
                    .ToList();
            }
        }

        /// <summary>
        /// Passes the percent of the registry recalculation to the import progress as it comes.
        /// </summary>
        private class RefreshProgress : IProgress<double>
        {
            private readonly IProgressImportPurchaseInvoice progress;

            public RefreshProgress(IProgressImportPurchaseInvoice progress)
            {
                this.progress = progress;
            }

            public void Report(double value)
            {
                // The fractional percent is rounded to the nearest whole number for the bar; for
                // example, 42.6 shows as 43.
                progress.Refresh((int)Math.Round(value));
            }
        }
    }
}
