/*
 * Plain entity pairing a session ID with a product ID and document ID.
 */
using System;
namespace DALRETRO.Domain.Models.Documents
{
    public class TempProductDocument : EntityBase
    {
        public Guid SessionID { get; set; }
        public Guid ProductID { get; set; }
        public Guid DocumentID { get; set; }
    }
}
