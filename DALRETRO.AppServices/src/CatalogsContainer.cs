using System;
using System.Configuration;
using System.Threading.Tasks;
using Cat.Desktop.SDK;
using Cat.Desktop.SDK.Services;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Сервисы справочников ЦАТ над образом справочников SQLite текущей сессии
    /// </summary>
    public static class CatalogsContainer
    {
        /// <summary>
        /// Ключ шифрования данных образа. Если не задан, читается из настроек программы
        /// (appSettings "Catalogs:Encryption:Key" и "Catalogs:Encryption:IV").
        /// </summary>
        public static CatalogsEncryptionOptions EncryptionOptions { get; set; }

        /// <summary>
        /// Создать сервисы ставок, МНР, дерева ТН ВЭД и фасад справочников над образом
        /// SessionManager.CatalogsImageFullPath и передать их сессии.
        /// </summary>
        /// <param name="reload">Пересоздать сервисы, даже если сессия их уже получила</param>
        public static void CreateServices(bool reload)
        {
            var session = Context.SessionManager;
            if (!reload && session.RatesService != null)
                return;

            var dataSource = session.CatalogsImageFullPath;
            var encryptionService = new EncryptionService(EncryptionOptions ?? ReadEncryptionOptions());

            session.CreateCatServices(
                new RatesService(dataSource, encryptionService),
                new MNRService(dataSource, new TnvedCodeObfuscationService()),
                new TreeService(dataSource, encryptionService),
                new CatalogsFacade(dataSource));
        }

        /// <summary>
        /// Загрузить отложенные справочники сессии (из образа через созданные сервисы)
        /// </summary>
        public static Task LoadStaticCatalogsDeferred()
        {
            return Context.SessionManager.LoadCatalogsDeferred();
        }

        /// <summary>
        /// Синхронизировать образ справочников до текущей версии (новый образ — в <paramref name="catalogsDirectory"/>)
        /// </summary>
        public static Task<CatalogsSynchronizationImageResult> SynchronizeImage(string catalogsImageFullPath, string catalogsDirectory, string envName,
                                                                                Action<Exception> logException, Action<string> logMessage)
        {
            return CatalogsService.SynchronizeImage(catalogsImageFullPath, catalogsDirectory, envName, logException, logMessage);
        }

        private static CatalogsEncryptionOptions ReadEncryptionOptions()
        {
            return new CatalogsEncryptionOptions
            {
                Key = ConfigurationManager.AppSettings[CatalogsEncryptionOptions.ConfigurationKey + ":Key"],
                IV = ConfigurationManager.AppSettings[CatalogsEncryptionOptions.ConfigurationKey + ":IV"]
            };
        }
    }
}
