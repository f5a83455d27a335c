/*
 * Converts formula text between the user's spelling of function names and the names the expression
 * engine expects. It does this by plain substring replacement over a table seeded in the
 * constructor and extendable through AddToDict. Both directions walk the same table: one swaps
 * keys for values, the other values for keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALRETRO.ExpressionEditors
{
    public class ExpressionConverter
    {
        /// <summary>
        /// Maps the user's token to the engine's token. Each key includes the opening parenthesis,
        /// so "ОКРУГЛ(" does not match inside "ОКРУГЛВЕРХ(".
        /// </summary>
        private Dictionary<string, string> ReplaceDict { get; set; }

        /// <summary>
        /// замена в формате пользователя
        /// </summary>
        public void AddToDict(string userFormat, string internalformat)
        {
            // A key that is already present keeps its first mapping, and the new one is ignored.
            if (!ReplaceDict.ContainsKey(userFormat))
            {
                ReplaceDict.Add(userFormat, internalformat);
            }
        }

        /// <summary>
        /// Прочие замены задаются здесь
        /// </summary>
        public ExpressionConverter()
        {
            ReplaceDict = new Dictionary<string, string>()
            {
                {"ОКРУГЛ(", "Round("},
                {"ОКРУГЛВЕРХ(", "Ceiling("},
                {"ОКРУГЛВНИЗ(", "Floor("},
                {"ОТБР(", "Truncate("},
                {"ЕСЛИ(", "if("},
                {"ЧИСЛО(", "INT("},
            };
        }

        /// <summary>
        /// Замена из формата пользователя для вычислений
        /// </summary>
        public string UserFormatToExpression(string expression)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(expression);
            foreach (var item in this.ReplaceDict)
            {
                // StringBuilder.Replace swaps every ordinal, case-sensitive occurrence, so
                // "ОКРУГЛ(x)" becomes "Round(x)".
                sb.Replace(item.Key, item.Value);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Обратная замена для пользователя
        /// </summary>
        public string ExpressionToUserFormat(string expression)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(expression);
            foreach (var item in this.ReplaceDict)
            {
                sb.Replace(item.Value, item.Key);
            }
            return sb.ToString();
        }
    }
}
