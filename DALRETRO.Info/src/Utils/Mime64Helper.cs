/*
 * Base64Encode encodes 39 bytes per line, giving 52-character lines, so 604 bytes become 16 lines.
 * Base64Decode reverses this because Convert.FromBase64String skips whitespace.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DALRETRO.Info.Utils;

public static class Mime64Helper
{
    public static string Base64Encode(this byte[] data)
    {
        var result = new StringBuilder();
        for (var i = 0; i < data.Length; i += 39)
        {
            result.AppendLine(Convert.ToBase64String(data.Skip(i).Take(39).ToArray()));
        }

        return result.ToString();
    }
        
    public static byte[] Base64Decode(this string data)
    {
        return Convert.FromBase64String(data);
    }
}
