/*
 * Describes one group of receipt records sharing the same four dimension values, with the group
 * size and each record's recorder id.
 */
using System;
using System.Collections.Generic;

namespace Sector.Registry.Models
{
    public class FSDupReceipt
    {
        public Guid RecorderId { get; set; }

        public string StoreCode { get; set; }
        public string NumDT { get; set; }
        public int GoodyNum { get; set; }
        public string Identifier { get; set; }     

        public int Count { get; set; }

        /// <summary>
        /// The list itself cannot be replaced, so callers fill it in place.
        /// </summary>
        private readonly List<Guid> recorderIds = new List<Guid>();
        public List<Guid> RecorderIds { get { return recorderIds; } }
    }
}
