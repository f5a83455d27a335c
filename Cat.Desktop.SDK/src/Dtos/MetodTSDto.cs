/*
 * Holds Code, Name and validity dates; only EndDate and Name may be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MetodTSDto
    {
        public int Code { get; set; }

        public string? Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
