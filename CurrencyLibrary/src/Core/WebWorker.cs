/*
 * Downloads the official exchange rates for one date and stores them as CurrencyRates, with the
 * local currency as base. SaveFromWeb picks the KZT or KGS path from the program setting. Each
 * path fetches XML through GetXmlString with the caller's proxy and resolves currency codes
 * against the Currencies table, skipping codes it cannot find. The resulting list goes to
 * SaveToDB, which swaps it in for that date inside a transaction.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using System.Transactions;
using CurrencyExtension;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.Core
{
    /// <summary>
    /// Класс обработки данных о курсах валют, загружаемых по сети
    /// </summary>
    public static class WebWorker
    {
        /// <summary>
        /// Rebuilt at the start of each download and handed to SaveToDB.
        /// </summary>
        private static List<CurrencyRates> webRates;

        /// <summary>
        /// Адреса лент курсов национальных банков (настройки): адрес Нацбанка РК дополняется датой
        /// в виде dd.MM.yyyy.
        /// </summary>
        public static string KZRatesUrl = "http://nationalbank.kz/rss/get_rates.cfm?fdate=";
        /// <summary>
        /// The KGS path reads both the weekly and the daily feed, and daily entries take
        /// precedence.
        /// </summary>
        public static string KGWeeklyRatesUrl = "http://www.nbkr.kg/XML/weekly.xml";
        public static string KGDailyRatesUrl = "http://www.nbkr.kg/XML/daily.xml";

        public static void SaveFromWeb(DateTime date, IProxy proxy, IRequestCountryProgram requestCountryProgram) 
        {
            // Program settings not matched here download nothing.
            switch (requestCountryProgram.GetCountryProgram()) 
            {
                case CountryProgram.KZT:
                    SaveFromWebKZ(date, proxy);
                    break;
                case CountryProgram.KGS:
                    SaveFromWebKG(date, proxy);
                    break;
            }
        }

        private static void SaveFromWebKZ(DateTime date, IProxy proxy)
        {
            webRates = new List<CurrencyRates>();
            // The date is appended as two-digit day, two-digit month and four-digit year,
            // separated by dots.
            string url = KZRatesUrl + date.ToString("dd.MM.yyyy"); /*Получение курсов за выбранную дату*/

            string xmlString = GetXmlString(url, proxy);
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the downloaded XML are
            // not fetched.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlString);
            XPathNavigator navigator = xmldoc.CreateNavigator();
            XPathNodeIterator itemIterator = navigator.Select("/rates/item");

            if (itemIterator != null)
            {
                CurrencyRates rate;
                while (itemIterator.MoveNext())
                {
                    rate = new CurrencyRates();
                    // Items without a title, quantity or description are skipped instead of being
                    // saved half-filled. Titles absent from the Currencies table are skipped;
                    // SingleOrDefault() throws when several match, which aborts the whole download.
                    if (itemIterator.Current.SelectSingleNode("title").Value != null && !String.IsNullOrEmpty(itemIterator.Current.SelectSingleNode("title").Value))
                    {
                        string title = itemIterator.Current.SelectSingleNode("title").Value;
                        var currencyModel = (from s in Database.context.Currencies where s.Alpha3 == title select s).SingleOrDefault();
                        if (currencyModel == null)
                            continue;
                        rate.CurrencyForeignID = currencyModel.ID;
                    }
                    else
                        continue;
                    // The quantity is parsed with the current culture and the rate with the
                    // invariant culture, so the rate uses '.' as its decimal point. Example: quant
                    // 1 and description 470.5 store 1 foreign unit worth 470.5 KZT.
                    if (itemIterator.Current.SelectSingleNode("quant").Value != null && !String.IsNullOrEmpty(itemIterator.Current.SelectSingleNode("quant").Value))
                        rate.ForeignQty = Convert.ToInt32(itemIterator.Current.SelectSingleNode("quant").Value);
                    else
                        continue;
                    if (itemIterator.Current.SelectSingleNode("description").Value != null && !String.IsNullOrEmpty(itemIterator.Current.SelectSingleNode("description").Value))
                        rate.BaseQty = Convert.ToDecimal(itemIterator.Current.SelectSingleNode("description").Value, System.Globalization.CultureInfo.InvariantCulture);
                    else
                        continue;
                    // Single() throws unless exactly one KZT currency is stored, which stops the
                    // download before anything is saved.
                    rate.CurrencyBaseID = (from s in Database.context.Currencies where s.Alpha3 == "KZT" select s.ID).Single();
                    rate.IsManual = false;
                    rate.EventDate = date;
                    rate.ID = Guid.NewGuid();
                    webRates.Add(rate);
                }
            }

            SaveToDB(webRates, date);
        }

        private static void SaveFromWebKG(DateTime date, IProxy proxy)
        {
            webRates = new List<CurrencyRates>();
            string weekUrl = KGWeeklyRatesUrl; /*Получение курсов за каждую  неделя*/
            string dayUrl = KGDailyRatesUrl; /*Получение курсов за каждый день*/

            string weekXMLString = GetXmlString(weekUrl, proxy);
            string dayXMLString = GetXmlString(dayUrl, proxy);

            // Both feeds are fully downloaded and parsed before any rate is kept, so a failure in
            // either one stops the save.
            List<CurrencyRates> weekRates = GetKGRates(weekXMLString, date);
            List<CurrencyRates> dayRates = GetKGRates(dayXMLString, date);

            webRates.AddRange(weekRates);
            // Example: if USD appears in both feeds, the weekly USD rate is removed and the daily
            // one added, leaving one rate per currency pair.
            foreach (var rate in dayRates)
            {
                var r = webRates.FirstOrDefault(a => a.CurrencyBaseID == rate.CurrencyBaseID && a.CurrencyForeignID == rate.CurrencyForeignID);
                if (r != null) webRates.Remove(r);
                webRates.Add(rate);
            }

            SaveToDB(webRates, date);
        }

        /// <summary>
        /// Reads one KGS feed. The root's Date attribute is the start date for every Currency
        /// element, and only the rates valid on the requested date are kept.
        /// </summary>
        private static List<CurrencyRates> GetKGRates(string xml, DateTime date)
        {
            var webRatesList = new List<CurrencyRates>();
            var baseCurrencyID = (from s in Database.context.Currencies where s.Alpha3 == "KGS" select s.ID).Single();
            // The feed writes dates as dd.MM.yyyy and numbers with a comma decimal point, so fixed
            // formats are used instead of the current culture.
            var dtfi = new DateTimeFormatInfo { DateSeparator = ".", ShortDatePattern = "dd.MM.yyyy" };
            var nfi = new NumberFormatInfo { CurrencyDecimalSeparator = ",", NumberDecimalSeparator = "," };

            XDocument document = XDocument.Parse(xml);
            XElement root = document.Root;
            var xAttribute = root.Attribute("Date");
            var startDay = DateTime.Parse(xAttribute.Value, dtfi);  /*Дата-от*/
            var rates = root.Elements("Currency");
            foreach (XElement currency in rates)
            {
                var validFor = currency.Element("ValidFor");
                // ValidFor adds days to the feed's start date; without it, a rate covers only the
                // start date. Example: ValidFor 6 accepts the start date through six days later,
                // both ends inclusive.
                var additionalDays = validFor == null ? 0: Convert.ToInt32(validFor.Value, CultureInfo.InvariantCulture);
                var endDay = startDay.AddDays(additionalDays);   /*Дата-до*/
                if (date < startDay || date > endDay)
                {
                    /*Курс не для запрашиваемой даты*/
                    continue;
                }
                var rate = new CurrencyRates();
                var attribute = currency.Attribute("ISOCode");
                string isoCode = attribute.Value;   /*Получение Alpha3 кода валюты*/
                if (string.IsNullOrEmpty(isoCode))
                {
                    continue;
                }
                var currencyModel = Database.context.Currencies.FirstOrDefault(s => s.Alpha3 == isoCode);   /*Получение объекта-валюты по ее Alpha3 коду*/
                if (currencyModel == null)
                {
                    continue;
                }
                rate.CurrencyForeignID = currencyModel.ID;

                var nominal = currency.Element("Nominal");    /*Номинал валюты*/
                var value = currency.Element("Value");  /*Стоимость номинала*/

                // A missing Nominal or Value element, or text in another format, throws and aborts
                // the whole feed.
                rate.ForeignQty = Convert.ToInt32(nominal.Value, CultureInfo.InvariantCulture);
                rate.BaseQty = decimal.Parse(value.Value, nfi);
                rate.CurrencyBaseID = baseCurrencyID;
                rate.IsManual = false;
                rate.EventDate = date;
                rate.ID = Guid.NewGuid();

                webRatesList.Add(rate);
            }
            return webRatesList;
        }

        /// <summary>
        /// Replaces the stored rates for the date pair by pair inside one transaction. Matching
        /// rows are deleted and submitted first, then all new rows are inserted and submitted.
        /// Stored rates for pairs absent from the download are left as they are.
        /// </summary>
        private static void SaveToDB(List<CurrencyRates> webRates, DateTime date)
        {
            using (var scope = new System.Transactions.TransactionScope())
            {
                try
                {
                    // All stored rates are loaded into memory and matched there by exact EventDate
                    // and both currency IDs.
                    var rates = Database.context.CurrencyRates.ToList();
                    foreach (var rate in webRates)
                    {
                        var r = rates.FirstOrDefault(s => s.EventDate == date && rate.CurrencyForeignID == s.CurrencyForeignID && rate.CurrencyBaseID == s.CurrencyBaseID);
                        if (r != null) Database.context.CurrencyRates.DeleteOnSubmit(r);
                    }
                    Database.context.SubmitChanges();
                    Database.context.CurrencyRates.InsertAllOnSubmit(webRates);
                    Database.context.SubmitChanges();
                    // Without Complete, disposing the scope rolls back both submits.
                    scope.Complete();
                }
                catch (Exception exception)
                {
                    // Any failure is rethrown as a plain Exception carrying the original message
                    // plus a suffix, and the scope is then disposed without completing.
                    throw new Exception(exception.Message + "?????");
                }
            }
        }

        private static string GetXmlString(string url, IProxy proxy)
        {
            // The timeout of 70000 ms is 70 seconds, and the proxy comes from the caller's IProxy.
            var req = WebRequest.Create(url);
            req.PreAuthenticate = true;
            req.Timeout = 70000;
            req.Proxy = proxy.GetWebProxy();

            using (var stream = req.GetResponse().GetResponseStream())
            {
                using (var reader = new StreamReader(stream))
                {
                    // The whole response body is returned as one string for the XML parsers.
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
