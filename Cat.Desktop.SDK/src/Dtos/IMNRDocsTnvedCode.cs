/*
 * Get-only contract for a record with a Guid ID, optional DocId and DocumentId links, a GroupCode,
 * optional start and end dates, nullable flags, a Regimes string, and a byte Dir.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public interface IMNRDocsTnvedCode
    {
        Guid ID { get; }
        Guid? DocId { get; }
        string GroupCode { get; }
        bool? IsException { get; }
        string Comment { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        bool? Regime { get; }
        string Regimes { get; }
        Guid? IdPPBegin { get; }
        Guid? IdPPEnd { get; }
        byte Dir { get; }
        Guid? DocumentId { get; }
        bool? OFlag { get; }
    }
}
