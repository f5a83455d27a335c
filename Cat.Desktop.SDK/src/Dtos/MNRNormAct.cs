using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Normative act of a non-tariff measure; codes refer to it through DocId and Dir.
    /// </summary>
    public class MNRNormAct : IMNRNormAct
    {
        public Guid ID { get; set; }

        public Guid? ParentId { get; set; }

        public string Name { get; set; }

        public string Nomer { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Description { get; set; }

        public byte Dir { get; set; }

        public Guid? CountryId { get; set; }

        public string URL { get; set; }
    }
}
