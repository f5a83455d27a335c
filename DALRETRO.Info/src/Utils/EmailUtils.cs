/*
 * Null or empty input returns false. Otherwise the text must be word characters, an @ and a dotted
 * domain that runs to the end of the string, with no trailing dot.
 */
using System;
using System.Text.RegularExpressions;

namespace DALRETRO.Info.Utils
{
    public static class EmailUtils
    {
        public static bool IsValidEmailAddress(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            var regex = new Regex(@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*\z");
            var result = regex.IsMatch(s);
            return result && !s.EndsWith(".");
        }
    }
}
