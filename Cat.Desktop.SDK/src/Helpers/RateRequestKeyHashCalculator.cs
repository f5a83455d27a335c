/*
 * Builds a rate request key by joining RateId, Date, Tnved and CountryId as text with no
 * separator, upper-casing the result, hashing its UTF-8 bytes with SHA-1 and storing the Base64
 * form in dto.Hash, which is 28 characters for the 20-byte digest.
 */
using Cat.Desktop.SDK.Dtos;
using System.Security.Cryptography;
using System.Text;

namespace Cat.Desktop.SDK.Helpers
{
    /// <summary>
    /// Расчет уникального ключа ставки
    /// </summary>
    public static class RateRequestKeyHashCalculator
    {
        public static void SetHash(RateRequestKeyDto dto)
        {
            var stringBuilder = new StringBuilder();
            _ = stringBuilder
                .Append(dto.RateId)
                .Append(dto.Date)
                .Append(dto.Tnved)
                .Append(dto.CountryId);

            using var sha1 = new SHA1Managed();
            var hashBytesArray = sha1.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString().ToUpper()));
            dto.Hash = System.Convert.ToBase64String(hashBytesArray);
        }
    }
}
