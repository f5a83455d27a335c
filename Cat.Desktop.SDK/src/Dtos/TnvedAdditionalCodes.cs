using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Additional code attached to a TN VED code (TnvedDopCodes), valid from StartDate to EndDate.
    /// </summary>
    public class TnvedAdditionalCodes
    {
        public string Tnved { get; set; }

        public Guid ID { get; set; }

        public Guid? ParentID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
