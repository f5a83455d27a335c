/*
 * Read-only queries for rates, countries, customs fees and VAT terms. Each method opens its own
 * SessionManager on the stored connection string and calls RateRepository. It converts rows into
 * domain objects where needed and disposes the session before returning.
 */
using System;
using System.Collections.Generic;
using GoodsInfo.Data;
using GoodsInfo.ProductInfo;
using GoodsInfo.Repository;
using GoodsInfo.Repository.Model;
using GoodsInfo.Domain;


namespace GoodsInfo
{
    public class RateService
    {
        private string conn;

        public RateService(string conn)
        {
            this.conn = conn;
        }

        /// <summary>
        /// The repository result passes through Map.To inside the using block, so conversion
        /// finishes before the session is disposed.
        /// </summary>
        public List<RateInfo> GetRates(
            string tnved,
            DateTime dateTime,
            bool isShowHistory,
            System.Guid? countryID,
            System.Guid countryWorkID)
        {
            using (SessionManager session = new SessionManager(conn))
            {

                return Map.To(session.RateRepository.GetRates(tnved, dateTime,
                    isShowHistory,
                     countryID, countryWorkID));
            }

        }

        /// <summary>
        /// Returns the repository list unchanged.
        /// </summary>
        public List<RatesCountryIn> GetCountries(IEnumerable<System.Guid> ids)
        {
            using (SessionManager session = new SessionManager(conn))
            {

                return session.RateRepository.GetCountries(ids);
            }
        }


        /// <summary>
        /// Each fee row becomes a CustomsFee with a fixed header. PPBegins and PPEnds are always
        /// created, even without resolution data, so GetRateString adds a resolution line whenever
        /// the date is non-empty. No rows give an empty list, and GetHTML then writes no fee
        /// section.
        /// </summary>
        public List<CustomsFee> GetCustomsFee(DateTime dateTime,
            bool isShowHistory)
        {
            var result = new List<CustomsFee>();
            using (SessionManager session = new SessionManager(conn))
            {
                var fees = session.RateRepository.CustomsFee(dateTime, isShowHistory);
                foreach (var item in fees)
                {
                    var disc = new CustomsFee
                    {
                        Header = "Таможенные сборы за таможенное декларирование товаров",
                        Text = item.Comment,
                        IsOld = item.IsOld,
                        BeginDate = item.BeginDate,
                        EndDate = item.EndDate,
                        PPBegins =
                                new Domain.GovermentInfo()
                                {
                                    DateStr = item.GRBDate,
                                    Number = item.GRBNumber,
                                    URL = item.GRBURL,
                                    Name = item.GRBName
                                },
                        PPEnds =
                                new Domain.GovermentInfo()
                                {
                                    DateStr = item.GREDate,
                                    Number = item.GRENumber,
                                    URL = item.GREURL,
                                    Name = item.GREName
                                }
                    };
                    result.Add(disc);
                }
                return result;
            }
        }

        /// <summary>
        /// Copies the resolution (gr) and comment of the NdsRate result into an NDSPayment with the
        /// fixed header "НДС", which GetHTML prints in the VAT block.
        /// </summary>
        public NDSPayment GetNDSPayment(DateTime dateTime, string tnved,
            System.Guid countryWorkID)
        {
            using (SessionManager session = new SessionManager(conn))
            {
                var plat = session.RateRepository.NdsRate(tnved, dateTime, countryWorkID);

                return new NDSPayment()
                {
                    Header = "НДС",
                    GovermentResolution = plat.gr,
                    Text = plat.comment
                };
            }
        }
    }
}
