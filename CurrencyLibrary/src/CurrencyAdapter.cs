using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Controls;
using CurrencyExtension;
using CurrencyLibrary.Core;
using CurrencyRate = CurrencyExtension.CurrencyRate;


namespace CurrencyLibrary
{
    /// <summary>
    /// Класс для работы с курсами валют.
    /// </summary>
    public class CurrencyAdapter : ICurrencyConnector
    {      
        #region Сonnection properties (Свойства подключения)

        private SqlConnection Connection;
        

        /// <summary>
        /// Устанавливает соединение c БД.
        /// </summary>
        /// <param name="connection">Параметры соединения.</param>
        public void Initialization(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram)
        {
            Connection = connection;
            this.proxy = proxy;
            this.requestCountryProgram = requestCountryProgram;
        }

        private IProxy proxy;
        private IRequestCountryProgram requestCountryProgram;
        

        /// <summary>
        /// Сбрасывает соединение с БД.
        /// </summary>
        public void Finalization()
        {
            // Only the connection is cleared. The proxy and the Database.context created from the
            // old connection are kept.
            Connection = null;
        }

        #endregion

        /// <summary>
        /// Запускает программу. 
        /// Возвращает элемент управления, содержащий пользовательский интерфейс (UI).
        /// </summary>
        /// <returns>Пользовательский элемент управления с уже заполненными данными.</returns>
        public UserControl ShowDialog()
        {
            return new MainWindow(Connection, proxy, requestCountryProgram);
        }

        /// <summary>
        /// Запрашивает курс валюты у базы данных.
        /// </summary>
        /// <param name="date">Дата необходимого курса.</param>
        /// <param name="baseCurrencyCode">Код базовой валюты (трехсимвольный код).</param>
        /// <param name="foreignCurrencyCode">Код иностранной валюты (трехсимвольный код).</param>
        /// <param name="isAutoUpdate">Если данные не указаны и стоит 'true' загрузить в базу отсутствующие курсы с сайта Центобанка РФ.</param>
        /// <returns>Возвращает структуру <see cref="CurrencyExtension.CurrencyRate"/>. Данный метод вернет null только при невозможности подключения к базе данных. При отсутствии запрашиваемых данных будут возвращены предыдущие. При "isAutoUpdate" равном "true" отсутствующие курсы предварительно загружаются с сайта.</returns>
        public CurrencyExtension.CurrencyRate CurrencyRate(DateTime date, string baseCurrencyCode, string foreignCurrencyCode, bool isAutoUpdate = false)
        {
            // Same currency on both sides always yields 1:1 without touching the database, even
            // for codes the Currencies table does not know.
            if (baseCurrencyCode.ToLower() == foreignCurrencyCode.ToLower())
                return new CurrencyExtension.CurrencyRate
                           {
                               BaseCode = baseCurrencyCode,
                               BaseQty = 1d,
                               EventDate = date,
                               ForeignCode = foreignCurrencyCode,
                               ForeignQty = 1,
                               IsManual = false
                           };
            // Drops the time of day so the lookup matches rates stored per calendar day. The round
            // trip goes through the current culture's short date format, so it relies on that
            // format parsing back to the same day.
            var EventDate = Convert.ToDateTime(date.ToShortDateString());

            var result = new CurrencyExtension.CurrencyRate {BaseCode = baseCurrencyCode, ForeignCode = foreignCurrencyCode};
            // The shared context is created lazily from the connection given in Initialization. If
            // it is still null after that, the method returns null, and that is the only null
            // result.
            if (Database.context == null)
                Database.InitializeApplication(Connection);

            if (Database.context == null)
                return null;

            var baseCurrency = Database.context.Currencies.FirstOrDefault(c => c.Alpha3 == baseCurrencyCode);
            // Unknown codes throw rather than fall back. The code comparison here is exact, unlike
            // the case-insensitive check above.
            if (baseCurrency == null) throw new Exception("Базовая валюта задана не корректно!");
            var foreignCurrency = Database.context.Currencies.FirstOrDefault(c => c.Alpha3 == foreignCurrencyCode);
            if (foreignCurrency == null) throw new Exception("Иностранная валюта задана не корректно!");

            var rate = Database.context.CurrencyRates.FirstOrDefault(
                s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID &&
                     s.EventDate == EventDate);

            if (rate == null)
            {
                // The download only runs when the exact day is missing and the caller asked for
                // it. The table is queried again afterwards because the download writes into the
                // database, not into this result.
                if (isAutoUpdate)
                    WebWorker.SaveFromWeb(EventDate, proxy, requestCountryProgram);
                
                var checkRate = Database.context.CurrencyRates.FirstOrDefault(
                    s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID &&
                         s.EventDate == EventDate);

                if (checkRate == null)
                {
                    // Falls back to the latest rate dated on or before the requested day. The
                    // returned EventDate then shows which day was really used.
                    checkRate = Database.context.CurrencyRates.Where(
                                    s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID &&
                                         s.EventDate <= EventDate).OrderByDescending(s => s.EventDate).FirstOrDefault();
                }

                rate = checkRate;
            }

            if (rate != null)
            {
                result.EventDate = rate.EventDate;
                result.BaseQty = (double) rate.BaseQty;
                result.ForeignQty = rate.ForeignQty;
                result.IsManual = rate.IsManual;

                return result;
            }
            else
            {
                // When no rate exists at all, this query repeats the fallback above and finds
                // nothing again.
                rate = Database.context.CurrencyRates.Where(
                                    s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID &&
                                         s.EventDate <= EventDate).OrderByDescending(s => s.EventDate).FirstOrDefault();
                
                
                if (rate != null)
                {
                    result.EventDate = rate.EventDate;
                    result.BaseQty = (double)rate.BaseQty;
                    result.ForeignQty = rate.ForeignQty;
                    result.IsManual = rate.IsManual;

                    return result;
                }
                else
                {
                    // With no rate on or before the date, the result is a marker rather than null:
                    // MinValue date, BaseQty 0, ForeignQty 1, IsManual true. Callers should check
                    // for BaseQty 0 before dividing by it.
                    result.EventDate = DateTime.MinValue;
                    result.BaseQty = 0d;
                    result.ForeignQty = 1;
                    result.IsManual = true;

                    return result;
                }
            }
        }


    }
}
