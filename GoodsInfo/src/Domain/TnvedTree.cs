/*
 * One row of the code tree loaded by TnvedRepository.GetTnvedTree: the code and its names, a
 * validity period where a null EndDate means open-ended, the parent ID, the display order, and the
 * unit code and name joined from Units.
 */
using System;

namespace GoodsInfo.Domain
{
    public  class TnvedTree
    {
        public int ID { get; set; }
        public string Code { get; set; }

        public string TreeName { get; set; }

        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool Is10 { get; set; }

        public int Parent { get; set; }

        public int ViewOrder { get; set; }

        public string UnitCode { get; set; }

        public string UnitName { get; set; }
    }

}
