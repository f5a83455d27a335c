/*
 * Title and switches for the sections GetHTML writes; ShowSbor also needs ShowRates and CodeLat2
 * "KZ".
 */
namespace GoodsInfo
{
    public class ProductInfoViewOptions
    {
        public string Title { get; set; }
        public bool ShowCountryOnInputData { get; set; }
        public bool ShowSbor { get; set; }
        public bool ShowMeras { get; set; }
        public bool ShowRates { get; set; }
    }
}
