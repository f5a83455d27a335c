using Cat.Desktop.SDK.Catalogs;
using Cat.Sync.SQLite.SDK.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Outcome of one synchronization run against a local catalog image.
    /// </summary>
    public class CatalogsSynchronizationImageResult
    {
        /// <summary>
        /// Информация о буферном файле со справочниками, который должен быть помещен/обновлен в папку Images
        /// </summary>
        public CatalogImageInfo Image { get; private set; }

        /// <summary>
        /// Состояние операции
        /// </summary>
        public ResultState State { get; set; }

        /// <summary>
        /// Произведено обновление БД
        /// </summary>
        public bool HasUpdated => CatalogsInfo.Any();

        /// <summary>
        /// Информация об изменениях в каждом из обновленных каталогов
        /// </summary>
        public List<SQLiteBatchResponse.CatalogModel> CatalogsInfo { get; set; } = new List<SQLiteBatchResponse.CatalogModel>();

        /// <summary>
        /// The image is required; HasUpdated and CatalogsInfo assume a result tied to a real file.
        /// </summary>
        public CatalogsSynchronizationImageResult(CatalogImageInfo image)
        {
            this.Image = image ?? throw new ArgumentNullException("Результатом синхронизации справочников должен быть корректный указатель на локальный образ БД");
        }

        /// <summary>
        /// Состояние операции загрузки и импорта данных с сервера в локальную базу справочников
        /// </summary>
        public enum ResultState
        {
            /// <summary>
            /// Загрузка завершена успешно
            /// </summary>
            Ok,

            /// <summary>
            /// Отсутствует интернет-доступ
            /// </summary>
            NoInternetAccess,

            /// <summary>
            /// Недостаточно места на диске
            /// </summary>
            LowDiskSpace,

            /// <summary>
            /// Ошибка, закрепленная за IOException
            /// </summary>
            UnexpectedError,

            /// <summary>
            /// Изменена структура БД справочников, обратная совместимость синхронизации не гарантируется
            /// </summary>
            SchemaMismatch
        };
    }
}
