/*
 * Get-only contract for a record with an optional ParentId, name and number, an optional date
 * range, a byte Dir, an optional CountryId, and a URL.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public interface IMNRNormAct
    {
        Guid ID { get; }
        Guid? ParentId { get; }
        string Name { get; }
        string Nomer { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        string Description { get; }
        byte Dir { get; }
        Guid? CountryId { get; }
        string URL { get; }
    }
}
