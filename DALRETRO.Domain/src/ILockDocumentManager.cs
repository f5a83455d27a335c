using DALRETRO.Core;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Locks and unlocks documents and reports who holds a lock.
    /// </summary>
    public interface ILockDocumentManager
    {
        /// <summary>
        /// Блокировка документа
        /// </summary>
        bool LockDocument(DocHeader document);

        /// <summary>
        /// Разлокировка документа
        /// </summary>       
        bool UnlockDocument(DocHeader document);

        /// <summary>
        /// Проверка блокировки документа
        /// </summary>      
        bool CheckIsLockingDocumet(DocHeader document, out string message, out string userName, bool isSelf = false);
    }
}
