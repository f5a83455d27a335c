/*
 * Holds a single Code string, the same shape as DTS_G5Dto.
 */
namespace Cat.Desktop.SDK.Dtos.Special
{
    public class DTS_G4Dto
    {
        public string Code { get; set; }
    }
}
