/*
 * Flat row combining code, document and legal-act columns in one object: three required Guid keys
 * (ID, CodesID, DocId), an optional CountryId, and start, end and act dates that may all be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MnrNotTariffViewDto
    {
        public Guid ID { get; set; }

        public Guid CodesID { get; set; }

        public Guid DocId { get; set; }

        public string GroupCode { get; set; }

        public bool? IsException { get; set; }

        public string? CodeComment { get; set; }

        public string Document { get; set; }

        public string? DocComment { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool? Regime { get; set; }
        public string? Regimes { get; set; }
        public string NormAct { get; set; }

        public string? ActNomer{ get; set; }

        public DateTime? ActDate{ get; set; }

        public string ActDescr{ get; set; }

        public DateTime? ActEndDate{ get; set; }
        /// <summary>
        /// Dir is an int here, wider than the byte Dir in MNRDocsTnvedCode.
        /// </summary>
        public int Dir { get; set; }
        public Guid? CountryId { get; set; }
    }
}
