using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Reading free-store and customs-warehouse documents out of declaration files, one by one or
    /// as a batch import.
    /// </summary>
    public static partial class Context
    {
        #region Load

        /// <summary>
        /// Reads a customs-warehouse receipt (IM-70) out of a declaration file.
        /// </summary>
        public static CSReceipt LoadCSReceiptFromXD3(string fileName)
        {
            bool allowEngineId = SessionManager.UserSettingsManager.SpecialProcedures.FSIdentifierAllowAssignEngineId;
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return unitOfWork.CSReceiptRepository().LoadXD3FileV2(fileName, allowEngineId);
            }
        }

        /// <summary>
        /// Reads the receipts of several declaration files for merging; of receipts with the same
        /// registration number only the first is selected. A file that cannot be read is left out.
        /// </summary>
        public static List<ImportCSReceiptInfo> LoadCSReceiptsFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            var result = new List<ImportCSReceiptInfo>();
            for (int i = 0; i < files.Length; i++)
            {
                if (!StartFile(progress, files, i)) break;
                try
                {
                    var receipt = LoadCSReceiptFromXD3(files[i]);
                    string regNum = receipt.RegNumStringValue;
                    result.Add(new ImportCSReceiptInfo
                    {
                        FileName = files[i],
                        RegNum = regNum,
                        Receipt = receipt,
                        IsRegNumExistsLocally = FindCSReceipt(receipt) != null,
                        IsSelected = result.All(r => r.RegNum != regNum)
                    });
                }
                catch (Exception ex)
                {
                    progress?.RefreshStep(Path.GetFileName(files[i]) + ": " + ex.Message);
                }
            }
            progress?.Refresh(100);
            return result;
        }

        /// <summary>
        /// Reads a customs-warehouse expense (a DT of export from the warehouse) out of a
        /// declaration file.
        /// </summary>
        public static FormatDt LoadCSExpenseFromXD3(string fileName)
        {
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var document = unitOfWork.FormatDtRepository().LoadCSExpenseXD3File(fileName, false);
                document.DocHeader.DocType = DocType.CSExpense;
                return document;
            }
        }

        public static FSReceipt LoadFSReceiptFromXMLKeden(string fileName)
        {
            var options = CreateFSReceiptXD3LoadOptions();
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return unitOfWork.FSReceiptRepository().LoadKedenFormatXml(fileName, options.QtyFromG31, options.AllowAssignEngineIdToFSIdentifier);
            }
        }

        public static FSExpense LoadFSExpenseFromXmlKeden(string fileName)
        {
            var options = CreateFSExpenseXD3LoadOptions();
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return unitOfWork.FSExpenseRepository().LoadKedenFormatXml(fileName, options.AllowAssignArticleToFSIdentifier);
            }
        }

        /// <summary>
        /// Reads the registration number of the DT in the file that is attached to a reserved
        /// customs-warehouse expense. When the file cannot be read or gives no number, the reason
        /// is put into errorMessage and the parts are empty.
        /// </summary>
        public static (string regNum1, DateTime? eventDate, string regNum3) AttachDtToCSExpense(string fileName, FormatDt document, ref string errorMessage)
        {
            try
            {
                var reader = new DALRETRO.Domain.XD3.XD3Reader();
                reader.Load(fileName);
                var regNum = reader.GetRegNum();
                if (string.IsNullOrWhiteSpace(regNum.TO) || string.IsNullOrWhiteSpace(regNum.Num) || regNum.Date == default(DateTime))
                {
                    errorMessage = "В файле ДТ не заполнен регистрационный номер.";
                    return (null, null, null);
                }
                return (regNum.TO.Trim(), regNum.Date.Date, regNum.Num.Trim());
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return (null, null, null);
            }
        }

        #endregion

        #region Batch import

        /// <summary>
        /// Saves the FS receipts of the declaration files as new documents; a receipt whose
        /// registration number is already in the database is not imported again.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> ImportFSReceiptsFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            var options = CreateFSReceiptXD3LoadOptions();
            return ImportFiles(files, progress, file =>
            {
                var document = LoadFSReceiptFromXD3(file, options);
                bool isHeld = false;
                if (FSReceiptExists(document.RegNum1, document.DocHeader.EventDate, document.RegNum3, ref isHeld))
                    return Refused(document.RegNumStringValue);
                SaveFSReceipt(document);
                return Imported(document.RegNumStringValue, document.ID);
            });
        }

        /// <summary>
        /// Saves the FS expenses of the declaration files as new documents; an expense whose
        /// registration number is already in the database is not imported again.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> ImportFSExpensesFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            var options = CreateFSExpenseXD3LoadOptions();
            return ImportFiles(files, progress, file =>
            {
                var document = LoadFSExpenseFromXD3(file, options);
                bool isHeld = false;
                if (FSExpenseExists(document.RegNum1, document.DocHeader.EventDate, document.RegNum3, ref isHeld))
                    return Refused(document.RegNumStringValue);
                SaveFSExpense(document, false, false);
                return Imported(document.RegNumStringValue, document.ID);
            });
        }

        /// <summary>
        /// Saves the customs-warehouse receipts of the declaration files as new documents; a
        /// receipt whose registration number is already in the database is not imported again.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> ImportCSReceiptsFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            return ImportFiles(files, progress, file =>
            {
                var document = LoadCSReceiptFromXD3(file);
                string regNum1 = document.RegNum1;
                string regNum3 = document.RegNum3;
                DateTime date = document.DocHeader.EventDate.Date;
                if (AllCSReceipt(d => !d.DocHeader.IsDeleted && d.RegNum1 == regNum1 && d.RegNum3 == regNum3 && d.DocHeader.EventDate == date).Count > 0)
                    return Refused(document.RegNumStringValue);
                SaveCSReceipt(document);
                var item = Imported(document.RegNumStringValue, document.ID);
                // A quantity mismatch between a goods row and its 31.1 rows does not stop the
                // import; it is shown with the document.
                string warning = CSRegistry.CSRegistryContext.GetCSReceiptQtyTranspLoadWarning(document);
                if (!string.IsNullOrEmpty(warning)) item.Message += ". " + warning;
                return item;
            });
        }

        /// <summary>
        /// Saves the customs-warehouse expenses of the declaration files as new documents.
        /// </summary>
        public static List<ImportPurchaseInvoiceInfo> ImportCSExpensesFromXD3(string[] files, IProgressImportPurchaseInvoice progress)
        {
            return ImportFiles(files, progress, file =>
            {
                var document = LoadCSExpenseFromXD3(file);
                SaveFormatDt(document);
                return Imported(document.DocHeader.Name, document.ID);
            });
        }

        private static List<ImportPurchaseInvoiceInfo> ImportFiles(string[] files, IProgressImportPurchaseInvoice progress, Func<string, ImportPurchaseInvoiceInfo> import)
        {
            var result = new List<ImportPurchaseInvoiceInfo>();
            for (int i = 0; i < files.Length; i++)
            {
                if (!StartFile(progress, files, i)) break;
                ImportPurchaseInvoiceInfo item;
                try
                {
                    item = import(files[i]);
                }
                catch (Exception ex)
                {
                    item = new ImportPurchaseInvoiceInfo { Message = ex.Message };
                }
                item.FileName = files[i];
                result.Add(item);
            }
            progress?.Refresh(100);
            return result;
        }

        /// <summary>
        /// Shows the file being read; false when the user has cancelled.
        /// </summary>
        private static bool StartFile(IProgressImportPurchaseInvoice progress, string[] files, int index)
        {
            if (progress == null) return true;
            if (progress.IsCancel) return false;
            progress.RefreshStep("Загрузка " + Path.GetFileName(files[index]) + "...");
            progress.Refresh(index * 100 / files.Length);
            return true;
        }

        private static ImportPurchaseInvoiceInfo Imported(string regNum, Guid id)
        {
            return new ImportPurchaseInvoiceInfo { RegNum = regNum, DocumentID = id, IsOK = true, Message = "Загружен" };
        }

        private static ImportPurchaseInvoiceInfo Refused(string regNum)
        {
            return new ImportPurchaseInvoiceInfo { RegNum = regNum, Message = "Документ с номером " + regNum + " уже существует" };
        }

        #endregion
    }
}
