using System;
using System.Threading.Tasks;

namespace DALRETRO.AppServices.Services
{
    /// <summary>
    /// Справка о товаре по коду ТН ВЭД из сетевого сервиса справочников. Адрес и формат запроса
    /// сервиса в коде программы не записаны, поэтому справка недоступна: методы сообщают об этом
    /// исключением, которое окно справки показывает как ошибку загрузки.
    /// </summary>
    public class CatalogsService
    {
        /// <summary>
        /// Справка (HTML) о товаре с кодом <paramref name="tnved"/> на дату
        /// </summary>
        public Task<string> GetGoodsHelp(GoodsHelpDirection direction, string tnved, DateTime date, bool onlyActual)
        {
            return Task.FromException<string>(Unavailable());
        }

        /// <summary>
        /// Справка о товаре в файл PDF
        /// </summary>
        public Task DownloadGetGoodsHelpPdf(GoodsHelpDirection direction, string tnved, DateTime date, bool onlyActual, string fileName)
        {
            return Task.FromException(Unavailable());
        }

        private static Exception Unavailable()
        {
            return new NotSupportedException("Сервис справки о товаре недоступен");
        }
    }
}
