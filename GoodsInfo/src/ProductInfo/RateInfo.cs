/*
 * RatesCountryIn links a rate ID to one country row returned by RateRepository.GetCountries.
 * RateInfo is the display form of a rate: Map.To builds it from a database row, and
 * RatesContext.FillData then gives it country names and groups it by type.
 */
using System;
using System.Collections.Generic;
using GoodsInfo.Domain;
using GoodsInfo.Helpers;

namespace GoodsInfo.ProductInfo
{
    public class RatesCountryIn
    {
        public Guid RateID { get; set; }
        public string CodeLat { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("RateString = {RateString}")]
    public class RateInfo
    {
        public RateInfo()
        {
            CountryNames = new List<string>();
        }
        public Guid ID { get; set; }
        public string Tnved { get; set; }
        public string Comment { get; set; }

        public string EndDateStr { get; set; }

        public string BeginDateStr { get; set; }
        public string RateDetail { get; set; }

        public RateType RateType { get; set; }

        public string RateTypeStr
        {
            get
            {
                try
                {
                    // An enum value with no named member makes GetEnumDescription throw, so the
                    // fixed fallback text is returned instead.
                    return EnumHelper.GetEnumDescription(RateType);
                }
                catch
                {
                    return "Тип не определен";
                }
            }
        }

        public GovermentInfo PPBegins { get; set; }
        public GovermentInfo PPEnds { get; set; }

        /// <summary>
        /// A nonzero value marks this rate's code length as a level with exceptions in
        /// RatesContext.ProcessExceptions.
        /// </summary>
        public byte HasException { get; set; }
        public string RateString { get; set; }


        public List<string> CountryNames { get; set; }

        public override string ToString()
        {
            return RateString;
        }

        public bool IsOld { get; set; }
    }
}
