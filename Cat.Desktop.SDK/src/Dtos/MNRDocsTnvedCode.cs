/*
 * Property bag implementing IMNRDocsTnvedCode; every value except ID and Dir is nullable, so
 * absent data stays null rather than taking a default.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MNRDocsTnvedCode: IMNRDocsTnvedCode
    {
        /// <summary>
        /// ID has no setter, so it can only be assigned in a constructor or a property initializer
        /// inside the class.
        /// </summary>
        public Guid ID { get; }

        public Guid? DocId { get; set; }

        public string? GroupCode { get; set; }

        public bool? IsException { get; set; }

        public string? Comment { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool? Regime { get; set; }

        public string? Regimes { get; set; }
        public Guid? IdPPBegin { get; set; }
        public Guid? IdPPEnd { get; set; }
        public byte Dir { get; set; }
        public Guid? DocumentId { get; set; }
        public bool? OFlag { get; set; }
    }
}
