/*
 * One result row of the GetRates procedure, read by RateRepository.GetRates and turned into
 * RateInfo by Map.To; RateType holds the integer that becomes the enum, and dates arrive as
 * strings.
 */
using System;

namespace GoodsInfo.Repository.Model
{
    public class RateInfoDb
    {
    
        public Guid ID { get; set; }
        public int RateType { get; set; }
        public string RateStr { get; set; }
        public string Comment { get; set; }
        public string RateDetail { get; set; }
        public byte HasException { get; set; }
        public string Tnved { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string GRBNumber { get; set; }
        public string GRBDate { get; set; }
        public string GRENumber { get; set; }
        public string GREDate { get; set; }
        public bool IsOld { get; set; }
        public string GRBUrl { get; set; }
        public string GREUrl { get; set; }
    }


   
}
