/*
 * Flat record for displaying one measure with its act: names, IDs, link, document type and the
 * act's start date, with no logic of its own.
 */
using System;

namespace GoodsInfo.Repository.Model
{
    public class MnrViewInfo
    {
        public string MeraName { get; set; }
        public Guid DocumentID { get; set; }
        public string ActName { get; set; }
        public Guid ActID { get; set; }
        public string CodeComment { get; set; }
        public string ActUrl { get; set; }
        public int DocType { get; set; }
        public string DocTypeStr { get; set; }
        public DateTime ActStartDate { get; set; }
    }
}
