/*
 * A request key with its rates. Rates starts as an empty list, not null.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestResult
    {
        public RateRequestKeyDto Key { get; set; }
        public List<Rate> Rates { get; set; } = new List<Rate>();
    }
}
