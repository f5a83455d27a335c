/*
 * Pairs a payment mode id with its name as one record.
 */
namespace DALRETRO.Core.Entity
{
    public class PaymentMode
    {
        public int PaymentModeId { get; set; }
        public string PaymentModeName { get; set; }
    }
}
