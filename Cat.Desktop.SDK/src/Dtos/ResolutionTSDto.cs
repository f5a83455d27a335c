/*
 * Holds ID, an int Code, an optional Name, and BeginDate with a nullable EndDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class ResolutionTSDto
    {
        public Guid ID { get; set; }
        public int Code { get; set; }

        public string? Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
