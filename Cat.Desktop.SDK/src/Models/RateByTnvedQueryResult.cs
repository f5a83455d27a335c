/*
 * One lookup result: the echoed correlation id, the code and its rate.
 */
using Cat.Desktop.SDK.Entities;
using System;

namespace Cat.Desktop.SDK.Models
{
    public class RateByTnvedQueryResult
    {
        public Guid CorrelationId { get; set; }
        public string TnvedCode { get; set; }
        public IRate Rate { get; set; }
    }
}
