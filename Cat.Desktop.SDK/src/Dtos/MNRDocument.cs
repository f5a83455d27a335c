/*
 * Property bag implementing IMNRDocument; ID has no setter, while Dir is a byte? that may be null.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public class MNRDocument : IMNRDocument
    {
        public Guid ID { get; }

        public Guid NormActId { get; set; }

        public string DocName { get; set; }

        public string ShortName { get; set; }

        public byte? Dir { get; set; }

        public int DocType { get; set; }
    }
}
