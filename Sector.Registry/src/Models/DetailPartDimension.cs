/*
 * Keys a detail part registry position by origin, document, number, position, identifier and store
 * code. It builds its hash input from those six fields. It declares no equality override of its
 * own.
 */
namespace Sector.Registry.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Security.Cryptography;

    public class DetailPartDimension : BasePartDimension
    {
        protected override string DataForHash
        {
            get
            {
                // Null strings become the literal "NULL" and others are trimmed, so " A " and "A"
                // hash alike; e.g. 1, null, 5, 2, "D", "S" gives "1NULL52DS".
                var document = Document == null ? "NULL" : Document.Trim();
                var identifier = Identifier == null ? "NULL" : Identifier.Trim();
                var storeCode = StoreCode == null ? "NULL" : StoreCode.Trim();
                return Origin.ToString() + identifier + Number.ToString() + Position.ToString() + document + storeCode;
            }
        }

        public int Origin { get; set; }

        [MaxLength(100)]
        public string Document { get; set; }

        public int Number { get; set; }

        public int Position { get; set; }

        [MaxLength(50)]
        public string Identifier { get; set; }

        [MaxLength(17)]
        public string StoreCode { get; set; }
    }
}
