/*
 * Keys a CS part registry position by four fields: store code, declaration number, goods number
 * and identifier. The same four fields feed both the hash input and the equality test.
 */
namespace Sector.Registry.Models
{
    using System.Security.Cryptography;
    using System.ComponentModel.DataAnnotations;

    public class CSPartDimension : BasePartDimension
    {
        [MaxLength(17)]
        public string StoreCode { get; set; }

        [MaxLength(100)]
        public string NumDT { get; set; }

        public int GoodyNum { get; set; }

        [MaxLength(255)]
        public string Identifier { get; set; }

        protected override string DataForHash
        {
            get
            {
                // The fields are joined with no separator, and a null string adds nothing; e.g.
                // "S1", "10", 3, "X" gives "S1103X".
                return StoreCode + NumDT + GoodyNum.ToString() + Identifier;
            }
        }

        public override bool IsEqualDimension(BasePartDimension dimension)
        {
            // A null argument, or one that is not a CSPartDimension, is never equal. The strings
            // compare by ordinal value, so case and spaces count.
            if (dimension == null)
            {
                return false;
            }
            else if (dimension is CSPartDimension)
            {
                CSPartDimension d = (CSPartDimension)dimension;
                return d.StoreCode == StoreCode && d.NumDT == NumDT && d.GoodyNum == GoodyNum && d.Identifier == Identifier;
            }
            return false;
        }
    }
}
