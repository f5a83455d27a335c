/*
 * Holds one shipping container's number, ISO 6346 type code, two-character size code and part/full
 * flag, and raises PropertyChanged from a setter only when the new value differs. LengthCode,
 * HeightWidthCode and FullIndicatorCode are read-only values computed from those fields and kept
 * out of JSON. Static helpers split delimited number text into a distinct list, join numbers for
 * display, and drop containers whose numbers repeat, all comparing case-insensitively.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Domain.Models.Documents
{
    public class ProductContainer : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A "\r\n" line break splits into an empty piece, which RemoveEmptyEntries in SplitNumbers
        /// discards.
        /// </summary>
        private static readonly char[] numberSeparators = new[] { ',', ';', '\r', '\n' };

        public const int NumberMaxLength = 17;

        private string number;
        private string typeCode;
        private string sizeCodes;
        private bool isPart;

        /// <summary>
        /// หมายเลขตู้คอนเทนเนอร์
        /// </summary>
        public string Number
        {
            get
            {
                return number;
            }

            set
            {
                // String == is ordinal and case-sensitive, so changing "abc" to "ABC" still raises
                // the event.
                if (number == value) return;
                number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        /// <summary>
        /// รหัสชนิดตู้คอนเทนเนอร์ตามมาตรฐาน ISO 6346
        /// </summary>
        public string TypeCode
        {
            get
            {
                return typeCode;
            }

            set
            {
                if (typeCode == value) return;
                typeCode = value;
                OnPropertyChanged(nameof(TypeCode));
            }
        }

        /// <summary>
        /// รหัสขนาดตู้เรียงตามตัวอักษร (ความยาว ส่วนสูง) ของตู้คอนเทนเนอร์
        /// </summary>
        public string SizeCodes
        {
            get
            {
                return sizeCodes;
            }

            set
            {
                if (sizeCodes == value) return;
                sizeCodes = value;
                OnPropertyChanged(nameof(SizeCodes));
            }
        }

        /// <summary>
        /// เป็นการบรรจุแบบ part (กรณี false เป็นการบรรจุแบบ full)
        /// </summary>
        public bool IsPart
        {
            get
            {
                return isPart;
            }

            set
            {
                if (isPart == value) return;
                isPart = value;
                OnPropertyChanged(nameof(IsPart));
                // FullIndicatorCode is computed from IsPart, so it needs its own notification or
                // bound views keep showing the old code.
                OnPropertyChanged(nameof(FullIndicatorCode));
            }
        }

        /// <summary>
        /// รหัสความยาวของตู้คอนเทนเนอร์ (ft)
        /// เช่น
        /// 2 = 20 ft
        /// 4 = 40 ft
        /// L = 45 ft
        /// M = 48 ft
        /// N = 49 ft
        /// </summary>
        [JsonIgnore]
        public string LengthCode
        {
            get
            {
                // Only a code of exactly two characters is split: "45" gives "4" here and "5" in
                // HeightWidthCode, while null, "4" or "45G1" give null in both.
                if (SizeCodes == null || SizeCodes.Length != 2) return null;
                return SizeCodes.Substring(0, 1);
            }
        }

        /// <summary>
        /// รหัสความสูงของหรือความกว้างของตู้คอนเทนเนอร์ (ft)
        /// เช่น
        /// 0 = 8 ft ความสูง  < 8 ft ความกว้าง
        /// 2 = 8 ft ความสูง  = 8 ft ความกว้าง
        /// 4 = 8 ft ความสูง  > 8 ft ความกว้าง
        /// </summary>
        [JsonIgnore]
        public string HeightWidthCode
        {
            get
            {
                if (SizeCodes == null || SizeCodes.Length != 2) return null;
                return SizeCodes.Substring(1, 1);
            }
        }

        /// <summary>
        /// รหัสการ pack เต็มหรือ part 
        /// เช่น
        /// 1 = full
        /// 2 = part
        /// </summary>
        [JsonIgnore]
        public string FullIndicatorCode
        {
            get
            {
                // Part packing maps to "2" and full packing to "1".
                return IsPart ? "2" : "1";
            }
        }

        /// <summary>
        /// สำเนาตัวเองใหม่
        /// </summary>
        /// <returns></returns>
        public ProductContainer Clone()
        {
            // The initializer runs the setters on the new object, but event subscribers are not
            // carried over to the copy.
            return new ProductContainer
            {
                Number = this.Number,
                TypeCode = this.TypeCode,
                SizeCodes = this.SizeCodes,
                IsPart = this.IsPart
            };
        }

        /// <summary>
        /// แยกตัวเลขตู้คอนเทนเนอร์ เนื่องจาก ปกติจะเป็นข้อความคั่นด้วยจุลภาค (,) หรือ อัฒภาค (;) หรือ ขึ้นบรรทัดใหม่
        /// </summary>
        /// <param name="numbers"></param>
        /// <returns></returns>
        public static List<string> SplitNumbers(string numbers)
        {
            var containers = new List<string>();

            // Null or blank input gives an empty list, never null.
            if (string.IsNullOrWhiteSpace(numbers)) return containers;

            foreach (var text in numbers.Split(numberSeparators, StringSplitOptions.RemoveEmptyEntries))
            {
                var str = text.Trim().TrimEnd('\u0002');
                if (str.Length == 0) continue;
                // Duplicates are found case-insensitively and the first spelling wins, so "abc1,
                // ABC1;xyz" gives ["abc1", "xyz"].
                if (containers.Contains(str, StringComparer.OrdinalIgnoreCase)) continue;
                containers.Add(str);
            }

            return containers;
        }

        /// <summary>
        /// รวมหมายเลข ตู้คอนเทนเนอร์ สำหรับแสดงผล
        /// </summary>
        /// <param name="containers"></param>
        /// <returns></returns>
        public static string JoinNumbers(IEnumerable<ProductContainer> containers)
        {
            // Numbers appear in enumeration order, and a null Number becomes an empty entry
            // between separators.
            return string.Join(", ", containers.Select(c => c.Number));
        }

        /// <summary>
        /// Keeps the first container for each number, in input order, skipping null containers and
        /// blank numbers. The original instances are returned, not clones.
        /// </summary>
        public static List<ProductContainer> Union(IEnumerable<ProductContainer> containers)
        {
            var result = new List<ProductContainer>();

            var numbers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var container in containers)
            {
                if (container == null) continue;
                if (string.IsNullOrWhiteSpace(container.Number)) continue;
                // HashSet.Add returns false for a number already seen. Keys are trimmed, so " A1"
                // and "a1" collide, but the kept container's Number stays untrimmed.
                if (!numbers.Add(container.Number.Trim())) continue;
                result.Add(container);
            }

            return result;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
