/*
 * Contract for a resolution record in which every property is get-only except CountryID; it also
 * carries seven boolean Rate flags, an optional RateID, and an optional InsteadOfID link.
 */
using System;

namespace Cat.Desktop.SDK.Entities
{
    public interface IGovermentResolutions
    {
        Guid ID { get; }
        string Number { get; }
        string Name { get; }
        DateTime? Date { get; }
        Guid? CountryID { get; set; }
        Guid? GR_ID { get; }
        int? RateID { get; }
        bool Rate1 { get; }
        bool Rate2 { get; }
        bool Rate3 { get; }
        bool Rate4 { get; }
        bool Rate5 { get; }
        bool Rate6 { get; }
        bool Rate7 { get; }
        Guid? InsteadOfID { get; }
    }
}
