using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Measurement unit with its short names; BeginDate and EndDate give the unit's StartDate and StopDate.
    /// </summary>
    public class UnitsDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string ShortName2 { get; set; }

        public string Shortname_EK { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
