/*
 * Holds an int PackingTypeCode alongside an optional string StrCode, a nullable Name, and
 * BeginDate with a nullable EndDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class PackingViewDto
    {
        public Guid ID { get; set; }

        public int PackingTypeCode { get; set; }

        public string? Name { get; set; }

        public string? StrCode { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
