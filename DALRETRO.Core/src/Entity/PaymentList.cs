/*
 * Wraps a list of Payment records so they travel as one object.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class PaymentList
    {
        public IList<Payment> PaymentLists { get; set; }
    }
}
