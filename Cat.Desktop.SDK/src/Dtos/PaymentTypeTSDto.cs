/*
 * Maps an int PaymentTypeId to an optional TypeName.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class PaymentTypeTSDto
    {
        public int PaymentTypeId { get; set; }

        public string? TypeName { get; set; }
    }
}
