/*
 * Display model for one customs fee entry held in RatesContext.CustomsFee: header and text, the
 * acts that start and end it, date strings and an IsOld flag.
 */
using GoodsInfo.Domain;

namespace GoodsInfo.ProductInfo
{
    public class CustomsFee
    {
        public CustomsFee()
        {
        }

        public string Header { get; set; }
        public string Text { get; set; }
        public GovermentInfo PPBegins { get; set; }
        public GovermentInfo PPEnds { get; set; }
        public bool IsOld { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
    }


}
