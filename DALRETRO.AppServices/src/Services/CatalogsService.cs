using System;
using System.Threading.Tasks;
using GoodsInfo;
using GoodsInfo.ProductInfo;

namespace DALRETRO.AppServices.Services
{
    /// <summary>
    /// Справка о товаре по коду ТН ВЭД. HTML строит отчёт GoodsInfo по базе программы. Файл PDF
    /// строил сетевой сервис справочников, адрес и формат запроса которого в коде программы не
    /// записаны, а перевести HTML в PDF программе нечем, поэтому PDF недоступен: метод сообщает об
    /// этом исключением, которое окно справки показывает как ошибку.
    /// </summary>
    public class CatalogsService
    {
        /// <summary>
        /// Справка (HTML) о товаре с кодом <paramref name="tnved"/> на дату: ставки, сборы и меры
        /// нетарифного регулирования из базы программы
        /// </summary>
        public Task<string> GetGoodsHelp(GoodsHelpDirection direction, string tnved, DateTime date, bool onlyActual)
        {
            var data = new InputData
            {
                Direction = (GoodsInfo.Domain.GtdDirectionEnum)direction,
                Tnved = tnved,
                TnvedName = Context.SessionManager.Catalogs.TnvedTree.GetByCode(tnved, date)?.Name,
                Date = date,
                IsShowHistory = !onlyActual,
                AppName = Context.AppName,
                AppVer = Context.GetVersion(),
                SpravVer = Context.GetDatabaseVersion(),
                CodeLat2 = Context.IsKeyKirgiz ? "KG" : "KZ"
            };
            var options = new ProductInfoViewOptions { Title = "Информация о товаре", ShowRates = true, ShowSbor = true, ShowMeras = true };
            string connection = Context.SessionManager.Connection.ConnectionString;
            return Task.Run(() => ProductInfoBuilder.GetHTML(connection, data, options));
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
