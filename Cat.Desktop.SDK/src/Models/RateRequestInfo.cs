/*
 * Read-only pairing of a rate type with a hash, both fixed at construction.
 */
using Cat.Desktop.SDK.Enums;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestInfo
    {
        public RateType RateType { get; }

        public string Hash { get; }

        public RateRequestInfo(RateType rateType, string hash)
        {
            RateType = rateType;
            Hash = hash;
        }
    }
}
