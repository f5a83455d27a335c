/*
 * Converts GetRates result rows into RateInfo objects. It copies fields one to one, casts the
 * integer rate type to RateType, and turns the GRB and GRE column groups into the beginning and
 * ending act objects. CountryNames keeps the empty list set by RateInfo's constructor.
 */
using System.Collections.Generic;
using System.Linq;
using GoodsInfo.Domain;
using GoodsInfo.ProductInfo;
using GoodsInfo.Repository.Model;

namespace GoodsInfo.Repository
{
    public class Map
    {
        public static RateInfo To(RateInfoDb item)
        {
            // Both act objects are always created, even when their columns are null, so PPBegins
            // and PPEnds are never null. An integer with no RateType member is kept as it is, and
            // RateTypeStr then shows its fallback text.
            return new RateInfo()
                       {
                           BeginDateStr = item.BeginDate,
                           Comment = item.Comment,
                           EndDateStr = item.EndDate,
                           HasException = item.HasException,
                           ID = item.ID,
                           IsOld = item.IsOld,
                           RateString = item.RateStr,
                           Tnved = item.Tnved,
                           RateType = (RateType)item.RateType,
                           RateDetail = item.RateDetail,
                           PPBegins = new GovermentInfo()
                                          {
                                              DateStr = item.GRBDate,
                                              Number = item.GRBNumber,
                                              URL = item.GRBUrl
                                          },
                           PPEnds = new GovermentInfo()
                                        {
                                            DateStr = item.GREDate,
                                            Number = item.GRENumber, 
                                            URL = item.GREUrl
                                        }
                       };

        }

        /// <summary>
        /// Keeps the rows in their original order.
        /// </summary>
        public static List<RateInfo> To(List<RateInfoDb> items)
        {
            return items.Select(e => To(e)).ToList();
        }
    }
}
