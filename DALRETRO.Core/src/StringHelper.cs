/*
 * Static text helpers with no state: one picks a Russian count form, the other truncates text at
 * word boundaries.
 */
using System;
using System.Text;

namespace DALRETRO.Core
{
    public static class StringHelper
    {
        /// <summary>
        /// Picks the Russian plural form for a count: one (1, 21, ...), few (2-4, 22-24, ...) or
        /// many (0, 5-20, 25-30, ...).
        /// </summary>
        public static string GetDeclension(int number, string nominative, string genitiveSingular, string genitivePlural)
        {
            // Only the last two digits matter, and Abs makes -21 behave like 21. 111 gives 11 and
            // so the plural form.
            var n = Math.Abs(number) % 100;
            if (n >= 11 && n <= 19)
                return genitivePlural;

            switch (n % 10)
            {
                case 1:
                    return nominative;
                case 2:
                case 3:
                case 4:
                    return genitiveSingular;
                default:
                    return genitivePlural;
            }
        }

        /// <summary>
        /// Shortens a text to at most maxLength characters without cutting a word.
        /// </summary>
        public static string ShortStringByWords(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
                return text;

            var result = new StringBuilder();
            foreach (var word in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var length = result.Length == 0 ? word.Length : result.Length + 1 + word.Length;
                // The loop stops at the first word that does not fit, so later short words are
                // never tried: "aa bbbbbb c" with limit 5 gives "aa".
                if (length > maxLength)
                    break;
                if (result.Length > 0)
                    result.Append(' ');
                result.Append(word);
            }

            // If even the first word exceeds maxLength, the text is cut mid-word instead:
            // "abcdefgh" with limit 3 gives "abc".
            return result.Length == 0 ? text.Substring(0, maxLength) : result.ToString();
        }
    }
}
