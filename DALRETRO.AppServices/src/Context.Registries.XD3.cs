using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// How an FS receipt is read out of a declaration file (the user's special-procedure
    /// settings, read once per batch).
    /// </summary>
    internal class FSReceiptXD3LoadOptions
    {
        /// <summary>
        /// The goods row takes its quantity and unit from its 31.1 rows instead of graph 41.
        /// </summary>
        public bool QtyFromG31 { get; set; }

        /// <summary>
        /// A vehicle without an identifier takes its engine number as identifier.
        /// </summary>
        public bool AllowAssignEngineIdToFSIdentifier { get; set; }
    }

    /// <summary>
    /// How an FS expense is read out of a declaration file.
    /// </summary>
    internal class FSExpenseXD3LoadOptions
    {
        /// <summary>
        /// A product without an identifier takes its article as identifier.
        /// </summary>
        public bool AllowAssignArticleToFSIdentifier { get; set; }
    }

    public static partial class Context
    {
        private static FSReceiptXD3LoadOptions CreateFSReceiptXD3LoadOptions()
        {
            var specialProcedures = SessionManager.UserSettingsManager.SpecialProcedures;
            return new FSReceiptXD3LoadOptions
            {
                QtyFromG31 = specialProcedures.FSReceiptQtyFromG31,
                AllowAssignEngineIdToFSIdentifier = specialProcedures.FSIdentifierAllowAssignEngineId
            };
        }

        private static FSExpenseXD3LoadOptions CreateFSExpenseXD3LoadOptions()
        {
            return new FSExpenseXD3LoadOptions
            {
                AllowAssignArticleToFSIdentifier = SessionManager.UserSettingsManager.SpecialProcedures.FSIdentifierAllowAssignArticle
            };
        }

        /// <summary>
        /// Reads an FS receipt (IM/EK-77, IM/EK-78) out of a declaration file.
        /// </summary>
        public static FSReceipt LoadFSReceiptFromXD3(string fileName)
        {
            return LoadFSReceiptFromXD3(fileName, CreateFSReceiptXD3LoadOptions());
        }

        private static FSReceipt LoadFSReceiptFromXD3(string fileName, FSReceiptXD3LoadOptions options)
        {
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return unitOfWork.FSReceiptRepository().LoadXD3File(fileName, options.QtyFromG31, options.AllowAssignEngineIdToFSIdentifier);
            }
        }

        /// <summary>
        /// Reads an FS expense out of a declaration file.
        /// </summary>
        public static FSExpense LoadFSExpenseFromXD3(string fileName)
        {
            return LoadFSExpenseFromXD3(fileName, CreateFSExpenseXD3LoadOptions());
        }

        private static FSExpense LoadFSExpenseFromXD3(string fileName, FSExpenseXD3LoadOptions options)
        {
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                return unitOfWork.FSExpenseRepository().LoadXD3File(fileName, options.AllowAssignArticleToFSIdentifier);
            }
        }
    }
}
