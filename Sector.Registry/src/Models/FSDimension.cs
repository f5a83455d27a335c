/*
 * Carries the same four key fields as CSPartDimension plus its own ID and SessionID, and compares
 * records on those four keys alone.
 */
namespace Sector.Registry.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class FSDimension
    {
        public Guid ID { get; set; }

        public System.Guid SessionID { get; set; }

        [MaxLength(17)]
        public string StoreCode { get; set; }

        [MaxLength(100)]
        public string NumDT { get; set; }

        public int GoodyNum { get; set; }

        [MaxLength(255)]
        public string Identifier { get; set; }

        /// <summary>
        /// ID and SessionID are ignored, so rows from different sessions with equal keys match. A
        /// null argument returns false.
        /// </summary>
        public bool IsEqualDimension(FSDimension dimension)
        {
            if (dimension == null)
            {
                return false;
            }
            return dimension.StoreCode == StoreCode && dimension.NumDT == NumDT && dimension.GoodyNum == GoodyNum && dimension.Identifier == Identifier;
        }
    }
}
