
/*
 * Mutable data holder for one payment line; PaymentAmount defaults to 0 when not set.
 */
namespace DALRETRO.Domain.XD3;

public class XD3G47Item
{
    public string PaymentModeCode { get; set; }
    public string RateDisplayed { get; set; }
    public decimal PaymentAmount { get; set; }
    public string PaymentCode { get; set; }

    public XD3G47Item()
    {
    }
}
