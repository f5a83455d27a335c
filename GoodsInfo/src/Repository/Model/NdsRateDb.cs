/*
 * Single-row result of the GetNds procedure, read by RateRepository.NdsRate.
 */
namespace GoodsInfo.Repository.Model
{
    public class NdsRateDb
    {
        public NdsRateDb()
        {
        }

        public double rate { get; set; }
        public string gr { get; set; }
        public string comment { get; set; }
    }
}
