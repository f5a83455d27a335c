/*
 * Display model for the payment note that RatesContext.FillData stores in its NDSPayment property.
 */
namespace GoodsInfo.ProductInfo
{
    public class NDSPayment
    {
        public NDSPayment()
        {
        }

        public string Header { get; set; }
        public string Text { get; set; }
        public string GovermentResolution { get; set; }
        public string Url { get; set; }
    }
}
