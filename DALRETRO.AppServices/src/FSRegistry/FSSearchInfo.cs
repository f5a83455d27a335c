using System;
using System.Collections.Generic;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FSRegistry
{
    /// <summary>
    /// What to look for in the FS registry: the parties of a store left on a date, for a product
    /// of a document that is to be written off.
    /// </summary>
    public class FSSearchInfo
    {
        /// <summary>
        /// All rows of the document; rows other than Product that write off the same party take
        /// their quantity from the remains found.
        /// </summary>
        public List<Product> Products { get; set; }

        public Product Product { get; set; }

        public DateTime Date { get; set; }

        public string StoreCode { get; set; }

        public string NumDT { get; set; }

        public int? GoodyNum { get; set; }

        public string Identifier { get; set; }

        public decimal QtyWriteOff { get; set; }

        /// <summary>
        /// Look the party up by its identifier alone, without the DT number and goods number.
        /// </summary>
        public bool IsSearchByIdentifier { get; set; }
    }
}
