/*
 * Reference to an official act; ToString gives Number alone when DateStr is null or empty,
 * otherwise Number, " от " and DateStr.
 */
namespace GoodsInfo.Domain
{
    public class GovermentInfo
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string DateStr { get; set; }
        public string URL { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DateStr)?Number:string.Format("{0} от {1}",Number, DateStr);
        }
    }
}
