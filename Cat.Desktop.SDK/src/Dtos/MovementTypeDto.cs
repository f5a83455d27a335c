/*
 * Record with ID, Code, Name, a BeginDate/EndDate range where only EndDate may be null, and five
 * independent bool flags KAZ, RUS, BEL, ARM and KGZ.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MovementTypeDto
    {
        public Guid ID { get; set; }


        public string Code { get; set; }

        public string Name { get; set; }

        public bool KAZ { get; set; }

        public bool RUS { get; set; }

        public bool BEL { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool ARM { get; set; }

        public bool KGZ { get; set; }
    }
}
