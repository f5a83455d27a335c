/*
 * Pairs a nullable GroupCode with a three-state IsException flag that can be true, false or null.
 */
namespace Cat.Desktop.SDK.Dtos
{
    public class MnrCodeExceptionsDto
    {
        public string? GroupCode { get; set; }

        public bool? IsException { get; set; }

    }
}
