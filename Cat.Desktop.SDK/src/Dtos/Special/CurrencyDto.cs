/*
 * Currency record with Code, CodeLat, Name, ShortName, a ViewOrder integer, a validity range and
 * an IsDeleted flag kept separately from EndDate.
 */
using System;

namespace Cat.Desktop.SDK.Dtos.Special
{
    public class CurrencyDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string CodeLat { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public int ViewOrder { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsDeleted { get; set; }
    }
}
