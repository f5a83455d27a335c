/*
 * Adds an entry under the request's Hash only when that hash is absent. The new result keeps the
 * request as Key and starts with no rates.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Models;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Helpers
{
    public static class DictionaryExtensions
    {
        public static void AddRateRequestIfNotExists(this Dictionary<string, RateRequestResult> dictionary, RateRequestKeyDto request)
        {
            if(!dictionary.ContainsKey(request.Hash))
            {
                dictionary.Add(request.Hash, new RateRequestResult { Key = request });
            }
        }
    }
}
