/*
 * Record whose KAZ, RUS, BEL, ARM and KGZ flags and PrintReport are bool? and so allow null, while
 * PrintName is a plain bool that is always true or false.
 */
using System;

namespace Cat.Desktop.SDK.Dtos.Special
{
    public class DocumentCodeDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool? KAZ { get; set; }

        public bool? RUS { get; set; }

        public bool? BEL { get; set; }

        public bool PrintName { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool? PrintReport { get; set; }

        public bool? ARM { get; set; }

        public bool? KGZ { get; set; }
    }
}
