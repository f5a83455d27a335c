using DALRETRO.Domain;
using DALRETRO.AppServices;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Domain
{
    /// <summary>
    /// Тестовый класс UserSettingsManagerTest
    /// </summary>
    [TestClass]
    public class UserSettingsManagerTest : BaseDbTest
    {
        /// <summary>
        /// Тест проверки сохранения и загрузки настроек пользователя
        /// </summary>
        [Description("Тест проверки сохранения и загрузки настроек пользователя")]
        [TestMethod]
        public void UserSettingsTest()
        {
            // Сохраняем настройки документов
            Session.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays = 50;
            // Save persists the value; the later Load must overwrite the in-memory 1 with the
            // stored 50.
            Session.UserSettingsManager.DocumentsSettings.Save();

            // Задаём неправильные настройки документов
            Session.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays = 1;
            // Загружаем настройки документов
            Session.UserSettingsManager.DocumentsSettings.Load();
            
            // Тестируем
            Assert.AreEqual(Session.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays, 50, "Неправильно работает сохранение или загрузка настроек");
        }
    }
}
