/*
 * Restores the protected fields of rates, TNVED descriptions and customs fee records from each
 * record's CData text. Each Decrypt decodes CData from Base64 and passes the bytes through the
 * service's Decrypt and then CompressHelper.TryDecompress. It turns the MessagePack result into
 * JSON, copies the named fields onto the same object, clears CData and returns that same instance.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;
using Cat.Desktop.SDK.Services;
using Cat.Sync.SDK.Helpers;
using MessagePack;
using Newtonsoft.Json.Linq;
using System;

namespace Cat.Desktop.SDK.Helpers
{
    public static class СatalogDencryptionHelper
    {
        public static Rate Decrypt(this Rate value, IEncryptionService service)
        {
            // CData must hold valid Base64, and null or malformed text throws here before any
            // field is changed.
            var bytes = Convert.FromBase64String(value.CData);
            var jObject = JObject.Parse(MessagePackSerializer.ConvertToJson(CompressHelper.TryDecompress(service.Decrypt(bytes))));
            // TaxesCalc and TaxSign are read as byte and widened into their short fields, so only
            // values from 0 to 255 can be read this way.
            value.TaxesCalc = jObject.TryGetValue<byte>(nameof(value.TaxesCalc));
            value.TaxSpecific = jObject.TryGetValue<decimal>(nameof(value.TaxSpecific));
            value.TaxSign = jObject.TryGetValue<byte>(nameof(value.TaxSign));
            value.TaxUnitId2 = jObject.TryGetValue<Guid?>(nameof(value.TaxUnitId2));
            value.TaxSpecific2 = jObject.TryGetValue<decimal?>(nameof(value.TaxSpecific2));
            value.TaxSign2 = jObject.TryGetValue<byte?>(nameof(value.TaxSign2));
            value.TaxCurrencyId2 = jObject.TryGetValue<Guid?>(nameof(value.TaxCurrencyId2));
            value.TaxAdvalor2 = jObject.TryGetValue<decimal?>(nameof(value.TaxAdvalor2));
            value.TaxAdvalor = jObject.TryGetValue<decimal>(nameof(value.TaxAdvalor));
            value.TaxBase = jObject.TryGetValue<decimal>(nameof(value.TaxBase));
            value.TaxUnitId = jObject.TryGetValue<Guid?>(nameof(value.TaxUnitId));
            value.TaxCurrencyId = jObject.TryGetValue<Guid?>(nameof(value.TaxCurrencyId));
            value.TaxBase2 = jObject.TryGetValue<decimal?>(nameof(value.TaxBase2));
            // Clearing CData marks the record as decoded, and a second Decrypt call on it would
            // throw at the Base64 step.
            value.CData = null;
            return value;
        }

        public static T Decrypt<T>(this TnvedDescriptionDto value, IEncryptionService service) where T : TnvedDescriptionDto
        {
            var bytes = Convert.FromBase64String(value.CData);
            var jObject = JObject.Parse(MessagePackSerializer.ConvertToJson(CompressHelper.TryDecompress(service.Decrypt(bytes))));
            value.TreeName = jObject.TryGetValue<string>(nameof(value.TreeName));
            value.Name = jObject.TryGetValue<string>(nameof(value.Name));
            value.CData = null;
            // The as-cast returns null when the object is not actually a T, even though its fields
            // have already been updated.
            return value as T;
        }

        public static RateSborDto Decrypt(this RateSborDto value, IEncryptionService service)
        {
            var bytes = Convert.FromBase64String(value.CData);
            var jObject = JObject.Parse(MessagePackSerializer.ConvertToJson(CompressHelper.TryDecompress(service.Decrypt(bytes))));

            // Only these three fields are restored, and every other field keeps the value the
            // object already had.
            value.TaxAdvalor = jObject.TryGetValue<decimal>(nameof(value.TaxAdvalor));
            value.TaxSpecific = jObject.TryGetValue<decimal>(nameof(value.TaxSpecific));
            value.TaxCurrencyId = jObject.TryGetValue<Guid?>(nameof(value.TaxCurrencyId));
            value.CData = null;
            return value;
        }

        private static T TryGetValue<T>(this JObject value, string name)
        {
            // Names match without regard to case, and a missing field yields default(T), which is
            // 0 for decimals and null for nullable types.
            return value.TryGetValue(name, StringComparison.OrdinalIgnoreCase, out var token)
                ? token.ToObject<T>()
                : default;
        }
    }
}
