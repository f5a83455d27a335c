/*
 * Groups Hash, a byte RateId, a Tnved string, Date and CountryId; none of them is declared
 * nullable.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class RateRequestKeyDto
    {
        public string Hash { get; set; }

        public byte RateId { get; set; }

        public string Tnved { get; set; }

        public DateTime Date { get; set; }

        public Guid CountryId { get; set; }
    }
}
