/*
 * Extends TnvedDescriptionDto, so it carries TreeName, Name and CData, and adds Code, integer Key,
 * Parent, LangID and ViewOrder, StartDate with a nullable EndDate, and an optional UnitId.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class TnvedDto: TnvedDescriptionDto, ITnved
    {
        public int Key { get; set; }

        public string Code { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int LangID { get; set; }

         public bool Is10 { get; set; }

        public int Parent { get; set; }

        public int ViewOrder { get; set; }
        public Guid? UnitId { get; set; }
    }
}
