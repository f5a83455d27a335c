using DALRETRO.Domain;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Authorize;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    /// <summary>
    /// Тестовый класс UserManagerTest
    /// </summary>
    [TestClass]
    public class UserManagerTest : BaseDbTest
    {
        /// <summary>
        /// Тест проверки логина и разлогина
        /// </summary>
        [TestMethod]
        public void UserManager_LoginLogoutUserTest()
        {
            // Connect must succeed against the test UDL before Login can reach the user tables.
            Assert.AreEqual(Session.Connect(FileUdl), true);
            // This needs a test user named "Test" with password "test" to exist in the test
            // database.
            Assert.AreEqual(Session.UserManager.Login("Test", "test"), true);

            Assert.AreNotEqual(Session.UserManager.CurrentUser, null);
            Assert.AreNotEqual(Session.UserManager.CurrentSession, null);
        }
        
        /// <summary>
        /// Тест проверки блокировки и разблокировки (возможности документов одновременно)
        /// </summary>
        [TestMethod]
        public void UserManager_LockingDocumentsTest()
        {
            // Создаём тестовую для теста
            var specDoc = Context.CreateFormatDt("LOCK TEST");
            // The document is saved before locking so the lock refers to a stored header.
            Context.SaveFormatDt(specDoc);

            // Locking works on the DocHeader, not on the FormatDt itself.
            var doc = specDoc.DocHeader;
            
            // Убираем блокировку документа
            Context.UnlockDocument(doc);

            // Ссылка на менеджер блокирования
            var lockManager = Session.LockDocumentManager;
            // Блокируем документ
            lockManager.LockDocument(doc);

            // Проверяем, работала ли блокировка
            var result = lockManager.CheckIsLockingDocumet(doc, out string msgCaption, out string msgText, true);
            // A locked document has to come back with a non-empty caption for the user message.
            Assert.AreNotEqual(string.Empty, msgCaption);
            Assert.IsTrue(result, "Документ не заблокировался");

            // Снимаем блокировку
            lockManager.UnlockDocument(doc);

            // Проверяем, работала ли блокировка
            Assert.IsFalse(lockManager.CheckIsLockingDocumet(doc, out _, out _, true), "Документ не разблокировался");
        }
    }
}
