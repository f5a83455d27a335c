/*
 * Defines the FS registry part dimension as store code, NumDT, GoodyNum and Identifier, with
 * column length limits, a hash source string and an equality check over all four values.
 */
using System.ComponentModel.DataAnnotations;

namespace Sector.Registry.Models
{
    public class FSPartDimension : BasePartDimension
    {
        [MaxLength(17)]
        public string StoreCode { get; set; }
        [MaxLength(100)]
        public string NumDT { get; set; }
        public int GoodyNum { get; set; }
        [MaxLength(255)]
        public string Identifier { get; set; }

        /// <summary>
        /// The values are joined with no separator, so StoreCode "AB" with NumDT "C" gives the same
        /// text as "A" with "BC" when the other fields match.
        /// </summary>
        protected override string DataForHash => StoreCode + NumDT + GoodyNum + Identifier;

        public override bool IsEqualDimension(BasePartDimension dimension)
        {
            if (dimension == null)
            {
                return false;
            }

            // A dimension of any other type is never equal, even if its values match.
            if (dimension is FSPartDimension fsPartDimension)
            {
                return 
                    fsPartDimension.StoreCode == StoreCode &&
                    fsPartDimension.NumDT == NumDT &&
                    fsPartDimension.GoodyNum == GoodyNum &&
                    fsPartDimension.Identifier == Identifier;
            }
            return false;
        }
    }
}
