/*
 * Provides a machine identifier read through WMI and an MD5 hex helper, which the provider uses
 * for its authorization request.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace TnvedWebProvider
{
    public static class Utils
    {
        public static string GetCpuId()
        {
            // Returned both when the query throws and when it finds no processors.
            const string unknown = "unknown";

            const string mgmtClassName = "Win32_Processor";
            const string captionPropName = "ProcessorId";

            try
            {
                var mc = new ManagementObjectSearcher("select * from " + mgmtClassName);
                if (mc != null)
                {
                    // Only the first processor's ID is used. A null property throws inside the try
                    // and so also falls back to "unknown".
                    foreach (ManagementObject o in mc.Get())
                    {
                        return o[captionPropName].ToString();
                    }
                }
            }
            catch
            {
                return unknown;
            }

            return unknown;

        }

        public static string CalculateMd5Hash(string input)
        {
            // ASCII encoding turns any non-ASCII character into '?' before hashing. Each byte
            // becomes two lowercase hex digits, so the result is always 32 characters long.
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
