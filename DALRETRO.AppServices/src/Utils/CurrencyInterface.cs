using System.Net;
using CurrencyExtension;

namespace DALRETRO.AppServices.Utils
{
    /// <summary>
    /// Подключение библиотеки курсов валют (папка Currency рядом с программой) к базе текущей сессии
    /// </summary>
    public class CurrencyInterface : CurrencyConnector
    {
        public CurrencyInterface()
            : base(Context.SessionManager.Connection, new SystemProxy(), new CountryProgramRequest())
        {
        }

        /// <summary>
        /// Прокси системы
        /// </summary>
        private sealed class SystemProxy : IProxy
        {
            public IWebProxy GetWebProxy()
            {
                return WebRequest.DefaultWebProxy;
            }
        }

        /// <summary>
        /// Страна программы: сом для Киргизии, иначе тенге
        /// </summary>
        private sealed class CountryProgramRequest : IRequestCountryProgram
        {
            public CountryProgram GetCountryProgram()
            {
                return Context.IsKeyKirgiz ? CountryProgram.KGS : CountryProgram.KZT;
            }
        }
    }
}
