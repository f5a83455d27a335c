using System.IO;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Outcome of downloading a catalog image from the server.
    /// </summary>
    public class CatalogsDownloadImageResult
    {
        /// <summary>
        /// Информация о буферном файле со справочниками, который должен быть помещен/обновлен в папку Images
        /// </summary>
        public CatalogImageInfo Image { get; set; }
        
        /// <summary>
        /// Состояние операции
        /// </summary>
        public ResultState State { get; set; }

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
            UnexpectedError
        };
    }
}
