/*
 * HasException is a byte, not a bool, so it can hold values from 0 to 255.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class TradeRemedyRateDto
    {
        public string Tnved { get; set; }

        public byte RateId { get; set; }

        public byte HasException { get; set; }
    }
}
