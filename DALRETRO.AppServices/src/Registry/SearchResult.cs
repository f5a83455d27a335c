using System;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Registry
{
    /// <summary>
    /// A product of a SEZ document (purchase invoice, PT invoice, expense invoice) found by its
    /// identifier.
    /// </summary>
    public class SearchResult
    {
        public Guid DocID { get; set; }

        public Guid ProducID { get; set; }

        public DocType DocType { get; set; }

        public string DocTypeStr => Enumerations.GetEnumDescription(DocType);

        public DateTime Date { get; set; }

        public string Comment { get; set; }

        public bool IsHeld { get; set; }

        public string RegNumber { get; set; }

        public string Name { get; set; }

        public string IdentifierG31 { get; set; }

        public int ProductNum { get; set; }

        public string ProductNumStr => ProductNum.ToString();

        public decimal? Qty { get; set; }
    }
}
