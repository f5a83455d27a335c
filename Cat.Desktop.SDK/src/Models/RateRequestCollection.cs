/*
 * Keeps at most one hash per rate type. Adding a type that is already present replaces its entry,
 * and asking for an absent type returns null instead of throwing.
 */
using Cat.Desktop.SDK.Enums;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Models
{
    public class RateRequestCollection
    {
        private readonly Dictionary<RateType, RateRequestInfo> _rateRequests;

        public RateRequestCollection()
        {
            _rateRequests = new Dictionary<RateType, RateRequestInfo>();
        }

        public void AddRateRequest(RateType rateType, string hash)
        {
            _rateRequests[rateType] = new RateRequestInfo(rateType, hash);
        }

        public RateRequestInfo GetRateRequest(RateType rateType)
        {
            _rateRequests.TryGetValue(rateType, out var info);
            return info;
        }
    }
}
