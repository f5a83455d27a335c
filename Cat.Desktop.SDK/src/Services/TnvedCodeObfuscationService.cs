/*
 * Maps a digit string to another digit string of the same length, and back. The first digit stays
 * unchanged and selects one of ten fixed shift vectors. Each later digit at position i is shifted
 * modulo 10 by vector[i % 10], added going forward and subtracted going back. Because the first
 * digit never changes, both directions pick the same vector. Empty, blank, non-numeric or signed
 * input is returned without shifting.
 */
using System;
using System.Linq;
using Cat.Desktop.SDK.Models;
using System.Security.Cryptography;
using System.Security;

namespace Cat.Desktop.SDK.Services
{
    public class TnvedCodeObfuscationService : ITnvedCodeObfuscationService
    {
        /// <summary>
        /// Обфусцирует ТНВЭД код
        /// </summary>
        /// <param name="code">ТНВЭД код</param>
        /// <returns>Обфусцированный ТНВЭД код</returns>
        public string Obfuscate(string code)
        {
            if (code.Length == 0)
            {
                return code;
            }

            // The early exits after this point return the trimmed string, so " 12a " comes back as
            // "12a".
            code = code.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            // A non-number, or a value outside long range such as a 20-digit string, is returned
            // unshifted.
            if (!long.TryParse(code, out long temp))
            {
                return code;
            }

            // The parse accepts a leading sign such as "-5". This check rejects it, so only plain
            // digit strings are shifted.
            if (!code.All(char.IsDigit))
            {
                return code;
            }

            var vect = GetTransformationVector(code[0]);
            var result = new char[code.Length];

            result[0] = code[0];
            
            for (var i = 1; i < code.Length; i++)
            {
                // For "0123" the '0' vector is used, and digits 1, 2, 3 plus vect[1..3] = 1, 4, 1
                // give 2, 6, 4, so the result is "0264".
                var temp1 = ((code[i] - '0') + vect[i % vect.Length]) % 10;
                result[i] = (char)('0' + temp1);
            }

            return new string(result);
        }

        /// <summary>
        /// Деобфусцирует ТНВЭД код
        /// </summary>
        /// <param name="code">Обфусцированный ТНВЭД код</param>
        /// <returns>ТНВЭД код</returns>
        public string Deobfuscate(string code)
        {         
            if (code.Length == 0)
            {
                return code;
            }

            code = code.Trim();

            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            if (!long.TryParse(code, out long temp))
            {
                return code;
            }

            if (!code.All(char.IsDigit))
            {
                return code;
            }

            var vect = GetTransformationVector(code[0]);
            var result = new char[code.Length];

            result[0] = code[0];
            
            for (var i = 1; i < code.Length; i++)
            {
                // Adding 10 before the modulo keeps the value non-negative. For "0264", 2-1+10,
                // 6-4+10 and 4-1+10 give 1, 2, 3, which restores "0123".
                var temp1 = ((code[i] - '0') - vect[i % vect.Length] + 10) % 10;
                result[i] = (char)('0' + temp1);
            }

            return new string(result);
        }

        /// <summary>
        /// Возвращает вектор трансформации
        /// </summary>
        /// <param name="firstDigit">Первая цифра первоначального ТНВЭД - индекс вектора трансормации</param>
        /// <returns>Вектор трансформации</returns>
        private static int[] GetTransformationVector(char firstDigit) 
        {
            // Each vector has ten entries, matching the i % vect.Length index. Because i starts at
            // 1, entry 0 is used only from the eleventh digit on. A first character outside '0' to
            // '9' throws.
            switch (firstDigit)
            {
                case '0':
                    return new int[] {3, 1, 4, 1, 5, 9, 2, 6, 5, 3};
                case '1':
                    return new int[] {2, 9, 6, 8, 2, 8, 1, 4, 2, 8};
                case '2':
                    return new int[] {9, 2, 3, 1, 2, 1, 9, 5, 1, 1};
                case '3':
                    return new int[] {5, 4, 1, 6, 2, 6, 2, 3, 5, 2};
                case '4':
                    return new int[] {6, 6, 5, 4, 2, 4, 5, 6, 9, 3};
                case '5':
                    return new int[] {0, 3, 8, 3, 2, 5, 5, 9, 2, 7};
                case '6':
                    return new int[] {1, 2, 9, 8, 2, 2, 7, 1, 3, 9};
                case '7':
                    return new int[] {6, 9, 7, 7, 2, 2, 8, 7, 7, 2};
                case '8':
                    return new int[] {5, 8, 4, 3, 2, 9, 3, 9, 4, 3};
                case '9':
                    return new int[] {4, 1, 2, 2, 2, 1, 1, 3, 6, 7};
            }

            throw new Exception("Vector not detected.");
        }
    }
}
