/*
 * Plain entity holding session ID, product ID and an integer OpID.
 */
using System;

namespace DALRETRO.Domain.Models.Documents
{
    public class TempProductIds : EntityBase
    {
        public Guid SessionID { get; set; }
        public Guid ProductID { get; set; }
        public int OpID { get; set; }
    }
}
