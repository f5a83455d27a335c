/*
 * Collects the rates, customs fees and payment note for one code and date, and keeps the rates
 * grouped by type in rateDict. FillData queries the service and attaches country names. It then
 * drops rates outside the trade direction, appends the rest to their type's list, and prunes each
 * list by code level in ProcessExceptions. The dictionary is never cleared, so repeated FillData
 * calls add to the groups left by earlier calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoodsInfo.Data;
using GoodsInfo.Domain;
using GoodsInfo.Repository;
using GoodsInfo.Repository.Model;

namespace GoodsInfo.ProductInfo
{
    public class RatesContext
    {
        private string connection;
        private readonly Dictionary<RateType, List<RateInfo>> rateDict = new Dictionary<RateType, List<RateInfo>>();
        private readonly List<RateInfo> empty = new List<RateInfo>();

        /// <summary>
        /// Work-country ID for which IsRateInDirection rejects every rate on export.
        /// </summary>
        private static readonly Guid kgz = Guid.Parse("5F5CA456-50EA-42E6-A4AB-C1CA99953357");

        public RatesContext(string connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes made by the caller alter this context's
        /// groups.
        /// </summary>
        public Dictionary<RateType, List<RateInfo>> GetAllRatesByGroup()
        {
            return rateDict;
        }

        public List<CustomsFee> CustomsFee { get; set; }

        public NDSPayment NDSPayment { get; set; }

        public List<RateInfo> GetRates(RateType rt)
        {
            if (rateDict.ContainsKey(rt))
            {
                return rateDict[rt];
            }

            // Every missing type gets this one shared list instance.
            return empty;
        }

        /// <summary>
        /// Заполняет данные по ставкам и мерам
        /// </summary>
        /// <param name="tnved"> Внешний код ТН ВЭД ТС - для поиска мер может быть 10,8 и 6 (левее 0 заменить на _)
        /// Внутренний код ТН ВЭД ТС - для поиска ставок может быть 10,8,6,5,3 символов
        /// </param>
        /// <param name="date">Дата на которую идет поиск (check)</param>
        /// <param name="countryID">ID страны из формы - страна принадлежностм</param>
        /// <param name="countryWorkID">ID страны - не применяющий ограничения</param>
        public void FillData(GtdDirectionEnum direction,
            string tnved, DateTime date, Guid? countryID, Guid countryWorkID, bool isShowHistory)
        {
            // A date earlier than the cutoff returns at once and leaves all properties and groups
            // unchanged.
            if (date < new DateTime(2011, 1, 1))
                return;
            var repository = new RateService(connection);

            this.CustomsFee = repository.GetCustomsFee(date, isShowHistory);
            this.NDSPayment = repository.GetNDSPayment(date, tnved, countryWorkID);

            var data = repository.GetRates(tnved, date, isShowHistory, countryID, countryWorkID);
            List<RatesCountryIn> rci = null;

            var rateIDs = data.Select(e => e.ID);
            // Countries are queried only when there are rates; with no rates rci stays null, and
            // the loop below has nothing to run over.
            if (data.Count > 0)
            {
                rci = repository.GetCountries(rateIDs);
            }

            foreach (var rateInfo in data)
            {
                rateInfo.CountryNames = rci
                    .Where(e => e.RateID == rateInfo.ID)
                    .Select(e => e.Name)
                    .ToList();

                var rt = rateInfo.RateType;
                if (!IsRateInDirection(direction, rt, countryWorkID))
                    continue;

                if (rateDict.ContainsKey(rt))
                {
                    rateDict[rt].Add(rateInfo);
                }
                else
                {
                    rateDict.Add(rt, new List<RateInfo> { rateInfo});
                }
            }

            

            foreach (var list in rateDict.Values)
            {
                ProcessExceptions(list, tnved);
            }
        }

        /// <summary>
        /// Export with work country kgz rejects every type. Otherwise import keeps all types except
        /// ExpTax and ExpExcise, and export keeps only those two. Example: Import with Sbor gives
        /// true, and Export with Sbor gives false.
        /// </summary>
        private static bool IsRateInDirection(GtdDirectionEnum direction, RateType rt,
            Guid countryID)
        {
            if (direction == GtdDirectionEnum.Export && countryID == kgz)
                return false;

            if (direction == GtdDirectionEnum.Import)
            {
                return rt != RateType.ExpTax && rt != RateType.ExpExcise;
            }
            return rt == RateType.ExpTax || rt == RateType.ExpExcise;
        }

        /// <summary>
        /// Prunes one type's rates down to the deepest code level that has no exceptions. It tracks
        /// levels in bitmasks indexed by code length, so lengths must stay below 32.
        /// </summary>
        protected static void ProcessExceptions(List<RateInfo> list, string tnved)
        {
            if(list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (string.IsNullOrEmpty(tnved))
                throw new ArgumentNullException("tnved");
          
            int strictCodeCount = 0;
            int levels = 0;
            int levelExceptions = 0;
            list.ForEach(i =>
                             {
                                 if (i.Tnved.Length == tnved.Length)
                                     strictCodeCount++;
                                 levels = levels | (1 << i.Tnved.Length);
                                 if (i.HasException != 0)
                                 {
                                     levelExceptions = levelExceptions | (1 << i.Tnved.Length);
                                 }
                             });
            // The list is left as it is in two cases: exactly one rate at the full code length and
            // no exception at that length, or a single rate and no exceptions at all.
            if (strictCodeCount == 1 && ((levelExceptions & (1 << tnved.Length)) == 0))
                return;

            if (list.Count == 1 && levelExceptions == 0)
                return;

            // Scans down from one below the full length to 2 for the first length that has rates
            // but no exceptions. It removes rates shorter than that length or not sharing that
            // prefix with tnved, then stops. Example: a 10-character code has rates whose codes
            // are its prefixes, at lengths 10 (flagged), 6 and 4. Length 6 is chosen and the
            // 4-character rate is removed. If no length qualifies, the list is unchanged.
            for (int i = (tnved.Length - 1); i >= 2 ; i--)
            {
                if (((levels & (1 << i)) != 0) && ((levelExceptions & (1 << i)) == 0))
                {
                    for (int j = list.Count - 1; j >= 0; j--)
                    {
                        if (list[j].Tnved.Length < i || tnved.Substring(0, i) != list[j].Tnved.Substring(0, i))
                            list.RemoveAt(j);
                    }
                    break;
                }
            }
        }
    }
}
