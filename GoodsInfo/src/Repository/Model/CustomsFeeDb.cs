/*
 * Row shape returned by the GetCustomsFee procedure and read by RateRepository.CustomsFee; its GRB
 * and GRE column groups follow the pattern Map.To uses for RateInfoDb's beginning and ending acts.
 */
namespace GoodsInfo.Repository.Model
{
    public class CustomsFeeDb
    {
        public CustomsFeeDb()
        {
        }

        public string Comment { get; set; }
        public string GRBNumber { get; set; }
        public string GRBName { get; set; }
        public string GRBDate { get; set; }
        public string GRBURL { get; set; }
        public string GRENumber { get; set; }
        public string GREName { get; set; }
        public string GREDate { get; set; }
        public string GREURL { get; set; }
        public bool IsOld { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
    } ;
}
