/*
 * Record with Code, an optional CodeFull, Name, three country strings (CountryLat2, CountryLat3,
 * CountryCode), BeginDate, and two nullable dates, EndDate and ProlongationDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos.Special
{
    public class CustomsKDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string? CodeFull { get; set; }

        public string Name { get; set; }

        public string CountryLat2 { get; set; }

        public string CountryLat3 { get; set; }

        public string CountryCode { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? ProlongationDate { get; set; }
    }
}
